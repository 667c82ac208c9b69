/*
 * Keeps the program's user-interface text as public static string fields, grouped into regions for
 * menus, buttons, tabs, the movie, TV series and music forms, settings, scans, the Service and the
 * Watcher. Each field's initializer sets it to a sentence naming where the text appears. Some of
 * these sentences carry composite format markers such as {0} and {1}. The class declares no
 * methods, so text is read and replaced only through the fields. None of the fields is const or
 * readonly, so an assignment anywhere changes what every later read returns.
 */
using System;
using System.Linq;

namespace HomeMedia_Main.language
{
    /// <summary>
    /// Being static, the class can't be instantiated or derived from, and each field exists once
    /// per application domain. The initializers run once, in textual order, before the first field
    /// is read. No initializer reads another field, so reordering fields or whole regions can't
    /// change any value.
    /// </summary>
    public static class Helper
    {
        //File extension filters
        public static string Exe_File_Filter = "File filter name for executable files in OpenFileDialog";
        /// <summary>
        /// These filter fields hold a display name only, with no wildcard pattern. None of the
        /// values contains a '|'. The Filter property of the standard file dialogs splits its text
        /// at each '|' into name and pattern pairs. If one of these values were joined into such a
        /// filter, a '|' added to it later would shift every pair after it.
        /// </summary>
        public static string Video_File_Filter = "File filter name for common video files in OpenFileDialog";
        public static string Audio_File_Filter = "File filter name for common audio files in OpenFileDialog";
        public static string JPG_File_Filter = "File filter name for jpeg image files in OpenFileDialog";
        public static string All_File_Filter = "File filter name for all files in OpenFileDialog";

        //Menu strings
        public static string Menu = "Menu item name (underscore marks shortcut)";
        /// <summary>
        /// This one field serves a menu item, a window title and a tab header at once. Assigning it
        /// changes the text in all three places, and giving one of them different wording needs a
        /// field of its own.
        /// </summary>
        public static string Settings = "Menu item name (underscore marks shortcut); also title of settings window of Watcher and tab in DatabaseManager => underscore(s) get removed";
        /// <summary>
        /// Like Settings, this value feeds both a menu item and a button. The two can only differ
        /// if one of them reads another field.
        /// </summary>
        public static string Exit = "Menu item name (underscore marks shortcut); also content of exit button in Service => underscore(s) get removed";
        public static string Help = "Menu item name (underscore marks shortcut)";
        public static string FAQ = "Menu item name (underscore marks shortcut)";
        public static string Syrotor_Forum = "Menu item name (underscore marks shortcut)";
        public static string Donate = "Menu item name (underscore marks shortcut)";
        public static string Check_for_Updates = "Menu item name (underscore marks shortcut)";
        public static string About_HomeMedia = "Menu item name (underscore marks shortcut)";

        //Buttons
        public static string Browse = "Content of browse (for files/folder) buttons";
        /// <summary>
        /// Each button text in this group has one wording across every dialog that reads the field.
        /// A value replaced at run time affects only later reads. Text that was already read keeps
        /// the old wording, because the field holds a reference to an immutable string and
        /// reassigning the field leaves that string untouched.
        /// </summary>
        public static string Save = "Content of save buttons";
        public static string OK = "Content of OK buttons";
        public static string Delete = "Content of delete (movies/series/season...) buttons";
        public static string Update = "Content of update (movies/series/season...) buttons";
        public static string Cancel = "Content of cancel buttons";
        public static string Search = "Content of search buttons (e.g. in MatchMaker dialog)";
        /// <summary>
        /// Play is read both as a tooltip and as a context-menu entry, so one wording has to fit a
        /// hover text and a menu item alike.
        /// </summary>
        public static string Play = "Tooltip of play movies/episodes/track buttons and item in context menu (in Watcher)";
        public static string Add = "Content of add buttons (e.g. add files to movie)";
        public static string Remove = "Content of remove buttons (e.g. remove files from movie)";
        public static string Scan = "Content of scan buttons (e.g. local folder scan)";
        public static string Reset = "Content of reset buttons (to reset database/thumb location in DatabaseManager settings)";
        public static string Manage = "Content of manage buttons (to manage music/movie genre)";
        public static string New_Movie = "Content of new movie buttons (clears movie form in DatabaseManager)";
        public static string New_Album = "Content of new album buttons (clears album form in DatabaseManager)";
        public static string Change_Port = "Content of change-port buttons (in Service)";
        public static string Restart_Service_Btn = "Content of restart-service buttons (in Service)";
        public static string Clear_Log = "Content of clear-log buttons (in Service)";
        public static string Show_Log = "Content of show-log buttons (in Service)";
        public static string Edit = "Content of edit-remote-device buttons (in Service)";
        public static string Close = "Content of close button tooltip in movie/episode information (in Watcher)";
        /// <summary>
        /// The \n escape puts a single line feed, with no carriage return before it, into the
        /// value. The text therefore breaks into two lines wherever it is shown as one piece. The
        /// same escape occurs further down in Title, Year, Runtime, Rating, Duration and
        /// Allow_Connection_Msg.
        /// </summary>
        public static string Refresh_List = "Content of refresh-remote-devices buttons (in Service)\nin Watcher as tooltip of the refresh movie/TV series/artist list button";
        public static string Trailer = "Content of trailer button tooltip in movie information (in Watcher)";
        public static string Preview = "Content of preview buttons (e.g. in pick-a-poster-dialog)";
        public static string Show_Network_Interfaces = "Content of show-network-interfaces button (in Service)";

        //Strings
        public static string Thumbs_Folder = "Label for thumbs folder textbox in DatabaseManager settings";
        /// <summary>
        /// Fetching_Info is shared by two flows, the local folder scan and the grabbing of missing
        /// movie information, so both show the same wording.
        /// </summary>
        public static string Fetching_Info = "Used in local folder scan and while grabbing missing movie information";
        public static string Cover_Banner_Dialog_Desc = "Description shown e.g. in pick-a-banner-dialog";
        public static string Thumb = "Label shown over a thumbnail image in e.g. pick-a-banner-dialog";
        public static string Backdrop = "Tab item header for backdrop image in movie, TV series and artist database tab";

        #region Tab
        /// <summary>
        /// #region and #endregion only fold lines in an editor and create no scope. Every field
        /// stays a direct member of Helper, so names must be unique across all regions.
        /// </summary>
        public static string Local_Folder_Scan_Tab = "Tab name of local folder scan (DatabaseManager)";
        public static string Manual_Import_Tab = "Tab name of manual import (DatabaseManager)";
        public static string Database_Check_Tab = "Tab name of database check (DatabaseManager)";
        public static string Database = "Tab name of database (DatabaseManager)";
        public static string Movies = "Used in: Settings (DatabaseManager), Movie tab name (DatabaseManager and Watcher)";
        #endregion

        #region Movie
        public static string Movie_Results = "Used in: Movie-information-grabber-dialog (displayed when more than one movie is returned)";
        public static string Movie_Information = "Header of tab item in Movie's database tab and in Watcher as context menu item";
        /// <summary>
        /// Inside a C# double-quoted literal the single quotes need no escaping. The \n is resolved
        /// when the literal is compiled, so the two typed characters become one line-feed character
        /// in the stored text.
        /// </summary>
        public static string Title = "Used in DatabaseManager: Table header of grabbed movie results, as label (for movie, album, series title) like 'Title:'\nUsed in Watcher: In drop-down menu (sort by) of movie tab";
        public static string Tagline = "Used in DatabaseManager in movie form";
        public static string Plot = "Used in DatabaseManager in movie and series form";
        public static string Genre = "Used as label in DatabaseManager and Watcher in movie and music form";
        public static string Files = "Used in DatabaseManager in movie form";
        public static string Year = "Used in DatabaseManager as label for movie and music form (like 'Year:')\nUsed in Watcher in drop-down menu (sort by) of movie tab";
        public static string Runtime = "Used in DatabaseManager as label for movie form (like 'Runtime:')\nUsed in Watcher in drop-down menu (sort by) of movie tab";
        /// <summary>
        /// Rating and Rating_ToolTip are separate fields. The label used in forms and table headers
        /// can be reworded without touching the hover text, and the reverse.
        /// </summary>
        public static string Rating = "Used in DatabaseManager as label for movie form (like 'Rating:') and as table header for album track rating\nUsed in Watcher in drop-down menu (sort by) of movie tab and as table header for album track rating";
        public static string Rating_ToolTip = "Tooltip of rating in DatabaseManager in movie form";
        /// <summary>
        /// Type and the three definition fields below are independent strings. Adding a definition
        /// level means adding another field beside them, because nothing derives one from another.
        /// </summary>
        public static string Type = "Type is HD, SD, LD; Used in DatabaseManager as label for movie form (like 'Type:') and in settings as group box header\nUsed in Watcher as label in movie tab";
        public static string Certification = "Used in DatabaseManager as label for movie form (like 'Certification:')";
        public static string Low_Definition = "Movie type: Low Definition";
        public static string Standard_Definition = "Movie type: Standard Definition";
        public static string High_Definition = "Movie type: High Definition";
        public static string Watched = "Used in DatabaseManager: content of checkbox in movie, series... form";
        public static string Directors = "Used in DatabaseManager and Watcher as label for the list of directors";
        public static string Actors = "Used in DatabaseManager and Watcher as label for the list of actors";
        public static string Cast = "Used in DatabaseManager as header of the tab item listing cast information";
        #endregion

        #region Genre
        public static string Manage_Genres = "Title of manage-genre dialog";
        public static string Available_Genre_Names = "Label in manage-genre dialog";
        public static string Enter_Genre_Name = "Label in manage-genre dialog";
        /// <summary>
        /// The {0} in this value is where String.Format puts the count when the field is used as a
        /// format string. Formatting it with 0 inserts '0', and formatting it with 12 inserts '12'.
        /// Braces are the only characters String.Format parses, so the rest of the text comes out
        /// as written.
        /// </summary>
        public static string Movie_Found_Plural = "Used in Watcher: label for 0 or 1+ movies found (use {0} as a spaceholder for the amount)";
        /// <summary>
        /// Movie_Found has no format marker. String.Format ignores arguments that no marker refers
        /// to, so formatting this field with a count returns its text unchanged rather than
        /// throwing. Both fields of the pair can therefore be formatted the same way.
        /// </summary>
        public static string Movie_Found = "Used in Watcher: label for 1 movie found";
        #endregion

        #region TV Series
        public static string Banner_Header = "Used in DatabaseManager as header for the tab item showing the TV series banner";
        public static string TV_Series = "Used in DatabaseManager and Watcher as tab header, and in settings";
        public static string TV_Series_Singular = "Used in Watcher in episode information";
        public static string TV_Series_Information = "Header of group box in TV series's database tab and in Watcher as context menu item";
        public static string Season_Information = "Header of group box in TV series's database tab";
        public static string Episode_Information = "Header of group box in TV series's database tab and in Watcher as context menu item";
        /// <summary>
        /// The '#' in this value is not a marker, because only braces are special to String.Format.
        /// Formatting leaves '#' as typed, and a season number would appear only if a {0} were
        /// present.
        /// </summary>
        public static string Season = "Used in DatabaseManager as label like 'Season:' and in Watcher in season list like 'Season #' (# is season number)";
        public static string Episode = "Used in DatabaseManager as label like 'Episode:' and in Watcher in episode table as header";
        public static string File = "Used in DatabaseManager as label";
        public static string Enter_TV_Series_Title = "Used in manually-grab-tv-series-information dialog";
        public static string Available_TV_Series = "Used in manually-grab-tv-series-information dialog";
        public static string Loading_TV_Series = "Used in manually-grab-tv-series-information dialog as title for progress dialog";
        public static string Loading = "Used in manually-grab-tv-series-information dialog as label for progress dialog";
        public static string Updating_Database = "Used as title for progress dialog on updating TV series and music entries; or while performing a local folder scan";
        public static string Updating = "Used as label in progress dialog while updating a series, season, episode or music entry";
        /// <summary>
        /// This value carries one marker, {0}. If it is formatted with no argument, String.Format
        /// throws a FormatException, because marker 0 then refers past the end of an empty argument
        /// list.
        /// </summary>
        public static string Episode_Found_Plural = "Used in DatabaseManager when a season is selected: label for 0 or 1+ episodes found (use {0} as a spaceholder for the amount)";
        public static string Episode_Found = "Used in DatabaseManager when a season is selected: label for 1 episode found";
        #endregion

        #region Music
        public static string Music = "Used in: Settings (DatabaseManager), Music tab name (DatabaseManager and Watcher)";
        public static string Artist_Information = "Used in DatabaseManager and Watcher as group box header in music tab";
        public static string Album_Information = "Used in DatabaseManager as group box header in music tab";
        public static string Artist = "Used in DatabaseManager as label like 'Artist:' and in settings in table as header";
        public static string Album = "Used in DatabaseManager as label";
        public static string Track = "Used in DatabaseManager as label like 'Track:' and as table header in tracklist and in Watcher in track table as header";
        public static string Disc = "Used in DatabaseManager as label like 'Disc:' and as table header in tracklist";
        public static string Name = "Used in DatabaseManager as label and in Service (enable security to see this) as table header in list of remote devices and in add-or-edit-remote-device dialog";
        public static string Duration = "Used in DatabaseManager as table header in tracklist\nUsed in Watcher in drop-down menu (sort by) of music tab (album view)";
        public static string Track_Desc = "Description in DatabaseManager's album form";
        /// <summary>
        /// Album_Found_Plural and Album_Found repeat the count pair used for movies and episodes.
        /// The plural text holds {0} for the number and the singular text holds no marker.
        /// </summary>
        public static string Album_Found_Plural = "Used in DatabaseManager when an artist is selected: label for 0 or 1+ albums found (use {0} as a spaceholder for the amount)";
        public static string Album_Found = "Used in DatabaseManager when an artist is selected: label for 1 album found";
        public static string Loading_Artists = "Used as label in progress dialog while loading the list of artists";
        public static string Grabbing = "Used as label in progress dialog while grabbing information";
        public static string Grabbing_Images = "Used as title of progress dialog while grabbing images";
        public static string Grabbing_Movie_Info = "Used as title of progress dialog while grabbing movie information";
        public static string Grabbing_TV_Series_Info = "Used as title of progress dialog while grabbing series information and in series-grabber-settings as group box header";
        public static string Grabbing_TV_Series_Episodes = "Used as title of progress dialog while grabbing episodes of a series";
        public static string Grabbing_Track_Info = "Used as title of progress dialog while grabbing tags of a track (e.g. dropping files in the tracklist of an album)";
        /// <summary>
        /// Grabbing_Language titles the progress dialog for two different language lists, so both
        /// loads show the same heading.
        /// </summary>
        public static string Grabbing_Language = "Used as title of progress dialog while grabbing theTVDB.com languages (settings), movie languages (settings)";
        #endregion

        #region Error Messages
        /// <summary>
        /// Error is a short tag used in scan output and is kept apart from Error_Occurred, which
        /// titles message boxes. Either can be reworded without changing the other.
        /// </summary>
        public static string Error = "Used in local folder scans to symbolize errors like [ERROR]";
        public static string Error_Occurred = "Used multiple times for message boxes in title";
        public static string Error_TheTVDB = "Error message";
        public static string Error_Path = "Used in message box as title";
        public static string Error_Path_Not_Exist = "Used in message box as message (manual import and settings for local folder scan)";
        public static string Error_Path_Exists = "Used in message box as title and message (local folder scan settings)";
        public static string Error_Match_Exists = "Used in message box as title and message (MatchMaker in settings)";
        public static string Error_Extension = "Used in message box as title (trying to add an extension in settings)";
        public static string Error_Extension_Not_Valid = "Used in message box as message (trying to add an extension in settings)";
        public static string Error_Regex_Not_Valid = "Used in message box as title (trying to add a regex in settings)";
        public static string Error_Regex_Contain = "Used in message box as message (trying to add a regex in settings)";
        public static string Error_Regex_Exists = "Used in message box as message (trying to add regex in settings)";
        public static string Error_Ignore_Exists = "Used in message box as title and message (trying to add ignore string in settings)";
        public static string Error_Empty_Title = "Used in message box as title (e.g. find movie information for an empty title)";
        public static string Error_Empty_Title_Msg = "Used in message box as message (e.g. find movie information for an empty title)";
        public static string Error_Empty_Artist = "Used in message box as title (save new album with empty artist)";
        public static string Error_Empty_Artist_Msg = "Used in message box as message (save new album with empty artist)";
        public static string Error_Empty_Name = "Used in message box as title (save artist with empty name)";
        public static string Error_Empty_Name_Msg = "Used in message box as message (save artist with empty name)";
        public static string Error_Empty_Genre = "Used in message box as title (no movie genre selected)";
        public static string Error_Empty_Genre_Msg = "Used in message box as message (no movie genre selected)";
        public static string Error_File_In_DB = "Used in message box as title and message (e.g. trying to add a file which is already in database)";
        /// <summary>
        /// This value takes one argument, the parsed movie title, through {0}. Braces inside an
        /// argument are copied into the result as they stand and are never read as markers. A title
        /// such as 'A {1} B' therefore comes out unchanged and raises no error.
        /// </summary>
        public static string Error_No_Matches = "Used in local movie folder scan ({0} is a placeholder for parsed movie title)";
        /// <summary>
        /// With two markers, String.Format needs at least two arguments, in this order: the number
        /// of results first and the parsed title second. Traced: formatting with 3 and 'Example'
        /// puts 3 where {0} stands and 'Example' where {1} stands. With only one argument, marker 1
        /// has nothing to refer to and a FormatException is thrown.
        /// </summary>
        public static string Error_Too_Many_Matches = "Used in local movie folder scan ({0} is placeholder for amount of results and {1} for parsed movie title)";
        public static string Error_Parse_Failed = "Used in local folder scan, when parse failed";
        public static string Error_Update_Failed = "Used in local series folder scan, when update failed";
        /// <summary>
        /// Here the markers take the season number first and the series title second. A number
        /// argument is turned into text by its ToString under the current culture, so season 3
        /// becomes '3'. Passing the two arguments in the wrong order raises no error and simply
        /// puts the title where the number belongs.
        /// </summary>
        public static string Error_Season_Not_Found = "Used in local series folder scan ({0} is placeholder for season number and {1} for series title)";
        public static string Error_TV_Series_Not_Found = "Used in local series folder scan ({0} is placeholder for parsed series title)";
        public static string Error_Folderlist = "Used in message box as message and in local folder scans, when folderlist.xml has errors";
        public static string Error_Lang = "Used in message box as message (occurs in settings when lang.xml has errors)";
        public static string Error_MatchMakerList = "Used in message box as message (in settings) and in local series folder scan, when matchmaker.xml has errors";
        public static string Error_Track_Invalid = "Used in message box as title (e.g. the track has not all information set)";
        public static string Error_Track_Contain = "Used in message box as message (e.g. the track has not all information set)";
        public static string Error_Track_Path = "Used in message box as message (trying to save an album which has tracks with no files in it)";
        #endregion

        #region Info Messages
        public static string Info_Nothing_Found = "Used in message box as title and message when no images/information... could be found";
        public static string Info_Genre_Exists = "Used in message box as title and message";
        public static string Info_Name_In_List = "Used in message box as title and message when an entered director or actor name is already present";
        public static string Info_Cover_not_Valid = "Used in message box as message when an image could not be loaded in a pick-a-banner-dialog";
        /// <summary>
        /// Info_Episode_Exists covers two duplicate cases, a file already present and an online id
        /// already present. The single text does not say which of the two occurred.
        /// </summary>
        public static string Info_Episode_Exists = "Used in message box as message or local series folder scan (when episode file or online id is already in database)";
        public static string Info_Track_Exists = "Used in message box as message (when track is already in database or current album)";
        public static string Info_New_Version = "Label appears when a new version is available";
        public static string Info_Drag_Drop = "Used in message box as title when performing drag & drop in artist tree";
        /// <summary>
        /// Each of the three drag-and-drop messages takes two arguments: {0} for the dragged item
        /// and {1} for the drop target. Arguments land by index, not by where the marker sits in
        /// the sentence. A translated text may therefore put {1} before {0}, and formatting with
        /// 'B-sides' and 'Live' still puts 'B-sides' at {0} and 'Live' at {1}.
        /// </summary>
        public static string Info_Merge_Album = "Used in message box as message when dropping an album on an album ({0} is placeholder for dragged album and {1} is placeholder for dropped album)";
        public static string Info_Merge_Artist = "Used in message box as message when dropping an artist on an artist ({0} is placeholder for dragged artist and {1} is placeholder for dropped artist)";
        /// <summary>
        /// Unlike the two merge messages above, {1} here stands for an artist rather than an album,
        /// so the second argument is an artist name.
        /// </summary>
        public static string Info_Add_Album = "Used in message box as message when dropping an album on an artist ({0} is placeholder for dragged album and {1} is placeholder for dropped artist)";
        #endregion

        #region Warning Messages
        public static string Warning_Delete_Item = "Used in message box as title when deleting a movie, TV series,...";
        public static string Warning_Delete_Item_Msg = "Used in message box as message when deleting a movie, TV series,...";
        /// <summary>
        /// This value contains single quotes and parentheses but no braces, so it holds no format
        /// marker. String.Format returns it unchanged whatever arguments are passed.
        /// </summary>
        public static string Warning_Delete_Genre = "Used in message box as title (when deleting a genre) and during deletion of genre like 'Deleting genre: name of genre (movie or album which is currently deleted)'";
        public static string Warning_Delete_Genre_Msg = "Used in message box as message (when deleting a genre)";
        #endregion

        #region Settings
        public static string General = "In settings list";
        public static string Basics = "In settings list";
        public static string Database_Settings = "In settings as header of group box for changing database location";
        public static string Database_Folder = "In settings as label for database-folder textbox";
        public static string Video_File_Extensions = "In settings list and as header for group box for adding video file extensions";
        public static string Current_Video_File_Extensions = "In settings as label for list of video file extensions";
        public static string Enter_Video_File_Extension = "In settings as label for textbox for adding new video file extension";
        public static string Audio_File_Extensions = "In settings list and as header for group box for adding audio file extensions";
        public static string Current_Audio_File_Extensions = "In settings as label for list of audio file extensions";
        public static string Enter_Audio_File_Extension = "In settings as label for textbox for adding new audio file extension";
        public static string Thumbs = "In settings list";
        public static string Size_Of_Thumbs = "In settings as header for group box for specifying thumb size";
        public static string Poster = "In settings as label for textbox for specifying poster height";
        public static string Banner = "In settings as label for textbox for specifying banner width";
        public static string Thumbs_Description = "In settings as description for changing thumb size";
        public static string Double_Click_Means = "In settings as label for what a double click in manual import stands for";
        public static string Nothing = "In settings in a drop-down menu (manual import double-click)";
        public static string Grabber = "In settings list and as label for grabber list";
        public static string Switch_To_Movie_Tab = "In settings as checkbox content in manual import";
        public static string Default_Language = "In settings as label for default movie language";
        public static string Standard_Definition_From = "In settings as label for movie type (sd)";
        public static string Until = "In settings as label for movie type (sd)";
        public static string Autosave_After_Grab = "In settings as checkbox content in movie settings";
        public static string Grab_Missing_Info = "Description in settings to grab missing movie informations of the database online";
        public static string Local_Movie_Folders = "In settings as label for local movie folders";
        public static string Use_File_Name = "In settings as radio button content in movie settings";
        public static string Use_Folder_Name = "In settings as radio button content in movie settings";
        /// <summary>
        /// Each ignore-list label belongs to one of the two radio options above. Its value names
        /// the option that must be selected for the list to apply, so rewording Use_File_Name or
        /// Use_Folder_Name concerns the matching label too.
        /// </summary>
        public static string Ignore_File_Desc = "In settings as label for the ignore-list (Use file name as movie title must be selected)";
        public static string Ignore_Folder_Desc = "In settings as label for the ignore-list (Use folder name as movie title must be selected)";
        public static string Cover = "In settings as header for group box containing where to get movie cover from";
        public static string Cover_Online = "In settings as radio button content (local movie folder scan)";
        public static string Cover_Local = "In settings as radio button content (local movie folder scan)";
        public static string Take_First_Match = "In settings as checkbox content (local movie folder scan)";
        public static string Language = "Used in movie database tab, in settings (HomeMedia settings and series settings) and in Watcher's movie tab";
        public static string Grab_Episode_Image = "In settings as checkbox content (series grabber)";
        public static string The_TVDB_Desc = "Disclaimer needed to use theTVDB.com";
        public static string Local_TV_Series_Folders = "In settings as label for local series folders";
        public static string Format_Of_Episode_File = "In settings as label for regex-list";
        public static string No_Built_In_RegEx = "In settings as checkbox content to use only regex (not built-in)";
        public static string Sample = "In settings as prefix for the sample episode file structure";
        public static string MatchMaker_Desc = "In settings as label for MatchMaker list";
        public static string Id = "In settings as table header for MatchMaker list";
        public static string Online_Title = "In settings as table header for MatchMaker list";
        public static string Enter_Or_Browse = "In MatchMaker dialog as description";
        public static string Local_Music_Folders = "In settings as label for local music folders";
        public static string Use_Artist = "In settings as radio button content to use artist";
        public static string Use_Album_Artist = "In settings as radio button contet to use album artist";
        public static string Grab_Tags = "In settings as checkbox content to automatically grab track information";
        #endregion

        #region Scan
        public static string Local_Folder_Scan_Desc = "Description of local folder scan";
        /// <summary>
        /// Several scan fields share text: Starting_Scan and Database_Check_Completed hold one
        /// sentence, the two movie steps hold another, the three series steps a third, and
        /// Database_Update_Completed and Saving_Server_Time the same as the series steps. Equal
        /// literals are interned, so these fields can't be told apart by value or even by
        /// reference.
        /// </summary>
        public static string Starting_Scan = "Performing local folder scan";
        public static string Movie_Scan_Step_1 = "Performing local movie folder scan";
        public static string Movie_Scan_Step_2 = "Performing local movie folder scan";
        public static string TV_Series_Scan_Step_1 = "Performing local series folder scan";
        public static string TV_Series_Scan_Step_2 = "Performing local series folder scan";
        public static string TV_Series_Scan_Step_3 = "Performing local series folder scan";
        public static string Music_Scan_Step_1 = "Performing local music folder scan";
        public static string Music_Scan_Step_2 = "Performing local music folder scan";
        /// <summary>
        /// The file path arrives through {0}. Backslashes in the path appear in the result as
        /// single characters, because escape sequences are resolved only when a literal is
        /// compiled, never when String.Format inserts a value.
        /// </summary>
        public static string Delete_From_Database = "Information during scan ({0} is a placeholder for file path to delete)";
        public static string Database_Check_Completed = "Performing local folder scan";
        public static string Searching = "Information during scan ({0} is a placeholder for path to search)";
        /// <summary>
        /// File_Found_Plural carries {0} for the number of files found. File_Found has no marker,
        /// so formatting it with a count leaves the text as it is.
        /// </summary>
        public static string File_Found_Plural = "Information during scan ({0} is a placeholder for amount of files found (0 or 1+))";
        public static string File_Found = "Information during scan";
        public static string Path_Not_Exists = "Information during scan (followed by a path)";
        public static string Database_Update_Completed = "Performing local series folder scan";
        public static string Saving_Server_Time = "Performing local series folder scan";
        /// <summary>
        /// The four unit fields hold no marker, so formatting any of them with a number leaves the
        /// number out. In this region only Scan_Completed below takes a value, the whole duration,
        /// through {0}.
        /// </summary>
        public static string Milliseconds = "Information after scan (time of scan duration)";
        public static string Seconds = "Information after scan (time of scan duration)";
        public static string Minutes = "Information after scan (time of scan duration)";
        public static string Hours = "Information after scan (time of scan duration)";
        /// <summary>
        /// {0} accepts any object, and String.Format calls its ToString. A TimeSpan of 90 seconds
        /// passed directly would therefore appear as '00:01:30', while a string built from a unit
        /// field is inserted exactly as given.
        /// </summary>
        public static string Scan_Completed = "Information after scan ({0} is a placeholder for the scan duration)";
        #endregion

        #region Manual Import
        public static string Manual_Import_Desc = "Description of manual import";
        public static string Parsed_Movie_Title = "Displayed in the table header of Manual Import of movie";
        public static string Parsed_TV_Series_Title = "Displayed in the table header of Manual Import of series";
        public static string Parsed_Season = "Displayed in the table header of Manual Import of series (number)";
        public static string Parsed_Episode = "Displayed in the table header of Manual Import of series (number)";
        public static string Parsed_Episode_Title = "Displayed in the table header of Manual Import of series";
        public static string Parsed_Track_Title = "Displayed in the table header of Manual Import of music";
        public static string Parsed_Track = "Displayed in the table header of Manual Import of music (number)";
        public static string Parsed_Artist = "Displayed in the table header of Manual Import of music";
        public static string Parsed_Album = "Displayed in the table header of Manual Import of music";
        public static string Grab_Information = "Displayed in context menu (manual import)";
        public static string Modify_Information = "Displayed in context menu (manual import of movie)";
        #endregion

        #region Database Check
        public static string Database_Check_Desc = "Description of database check";
        public static string Path = "Displayed in the table header of Database Check";
        #endregion

        #region Service
        public static string Port_Service = "In Service: header of group box containing port settings";
        public static string Log = "In Service: label for log box";
        public static string Start_At_Windows_Startup = "In Service: checkbox content";
        public static string Start_Service_Minimized = "In Service: checkbox content";
        public static string Debug_Mode = "In Service: checkbox content";
        public static string Enable_Security = "In Service: checkbox content";
        public static string Network_Interface_Information = "In Service: The title for the show-network-interfaces-dialog";
        public static string Computer_Network_Interfaces = "In Service: Label in show-network-interfaces-dialog";
        public static string IP_Address = "In Service: header in table of network information";
        public static string Adapter = "In Service: header in table of network information";
        public static string MAC_Address = "In Service: header in table of network information";
        public static string Description = "In Service: header in table of network information";
        public static string Local_Network = "In Service: header of tab item";
        public static string Enable_WiFi = "In Service: content of checkbox to enable WiFi";
        /// <summary>
        /// Disabled, Running and Stopped are three independent status texts. None is derived from
        /// another, so changing one never changes the others.
        /// </summary>
        public static string Disabled = "In Service: status of connection";
        public static string Running = "In Service: status of connection";
        public static string Stopped = "In Service: status of connection";
        /// <summary>
        /// Remote_Devices serves both a list label and a dialog title, so one assignment changes
        /// both.
        /// </summary>
        public static string Remote_Devices = "In Service (in local network tab): label for list of remote devices and title of add/edit-remote-device dialog";
        public static string Security_Settings = "In Service (in local network tab): header of group box for security settings";
        public static string Auto_Confirm_Clients = "In Service (in local network tab): checkbox content for security settings";
        public static string Auto_Allow_Clients = "In Service (in local network tab): radio button content for security settings";
        public static string Auto_Block_Clients = "In Service (in local network tab): radio button content for security settings";
        public static string Allow = "In Service (in local network tab): table header of remote device list";
        public static string Last_Access = "In Service (in local network tab): table header of remote device list";
        public static string Web_Interface = "In Service (in settings tab): group header of choose-template";
        public static string Template = "In Service (in settings tab): label of choose-template";

        //Service messages
        public static string Start_Service = "In Service: service message ({0} is a placeholder for the port)";
        /// <summary>
        /// Among the service messages, only Start_Service on the line above carries a marker, {0}
        /// for the port. This field and the others down to Service_Balloon_Exit hold none, so
        /// formatting them with arguments returns their text unchanged.
        /// </summary>
        public static string Started_Service = "In Service: service message";
        public static string Stopped_Service = "In Service: service message";
        public static string Restart_Service = "In Service: service message";
        public static string Log_Saved = "In Service: service message";
        public static string Service_Balloon = "In Service: Balloon message when HomeMedia Service gets minimized to system tray";
        public static string Service_Balloon_Show = "In Service: System tray icon context menu";
        public static string Service_Balloon_Exit = "In Service: System tray icon context menu";
        #endregion

        #region Service Error Messages
        /// <summary>
        /// The port errors split into a title, Error_Port, and two messages that can follow it:
        /// Error_Port_numerical for input that is not a number and Error_Port_range for a number
        /// outside the allowed range.
        /// </summary>
        public static string Error_Port = "In Service: used in message box as title (when entered port is not valid)";
        public static string Error_Port_numerical = "In Service: used in message box as message (when entered port is not numerical)";
        public static string Error_IP_Address = "In Service: used in message box as title and message (security must be enabled)";
        public static string Error_Device = "In Service: used in message box as title and message (security must be enabled)";
        public static string Error_Port_range = "In Service: used in message box as message (when entered port is not valid)";
        /// <summary>
        /// The in-use and not-started messages come in pairs, one for the service and one with UDP
        /// in its name, so each kind of listener reports with its own text.
        /// </summary>
        public static string Error_Port_inuse = "In Service: service message";
        public static string Error_UDP_Port_inuse = "In Service: service message";
        public static string Error_Service_notstarted = "In Service: service message";
        public static string Error_UDP_Service_notstarted = "In Service: service message";
        public static string Error_Service = "In Service: service message";
        #endregion

        #region Service Warning Messages
        /// <summary>
        /// Restart_HomeMedia_Service and Restart_HomeMedia_Service_Msg are the title and message of
        /// one box shown on a port change, so they are worded as a pair.
        /// </summary>
        public static string Restart_HomeMedia_Service = "In Service: used in message box as title (port changing)";
        public static string Restart_HomeMedia_Service_Msg = "In Service: used in message box as message (port changing)";
        #endregion

        #region Service Info Messages
        public static string Allow_Connection = "In Service: used in message box as title (on an incoming request; security must be enabled)";
        /// <summary>
        /// This value combines a \n line break with two markers, {0} for the device name and {1}
        /// for the IP address, so it needs two arguments in that order. Formatting it with 'Desk'
        /// and an address leaves the first line as it is and fills both markers on the second line.
        /// With a single argument, a FormatException is thrown.
        /// </summary>
        public static string Allow_Connection_Msg = "In Service: used in message box as message (on an incoming request; security must be enabled)\n{0} is a placeholder for the device name and {1} for the IP address";
        #endregion

        #region Watcher
        public static string Filter = "In Watcher: header of the expander to filter the movie, TV series, ... list";
        public static string Search_Term = "In Watcher: label for search textbox (movie, series, music)";
        public static string Watched_Status = "In Watcher: label for watched drop-down (movie, series)";
        public static string All_Genres = "In Watcher: option in genre drop-down of movies, music";
        public static string Sort_By = "In Watcher: label for sort-by drop-down of movies";
        public static string Back_To_List = "In Watcher: Tooltip for button to switch back to TV series/artist list";
        public static string Opening_File = "In Watcher: Notification showing that the file is being opened";
        public static string Watched_Tooltip = "In Watcher: Tooltip for watched movie, TV series,... icon";
        public static string Unwatched_Tooltip = "In Watcher: Tooltip for unwatched movie, TV series,... icon";

        //ctx Menu
        public static string Mark_Item_Watched = "In Watcher: Context menu item to mark movie, TV series,... watched";
        public static string Mark_Item_Unwatched = "In Watcher: Context menu item to mark movie, TV series,... unwatched";
        public static string Rate = "In Watcher: Context menu item to rate movie, album or track";
        public static string Star = "In Watcher: Context menu item to rate movie, album or track by 1 star";
        /// <summary>
        /// Star and Star_Plural follow the count pattern: Star has no marker, and Star_Plural takes
        /// the number of stars through {0}, so formatting it with 4 inserts '4'.
        /// </summary>
        public static string Star_Plural = "In Watcher: Context menu item for amount of stars to rate ({0} is a placeholder for the amount of stars to rate, 0 or 1+)";
        public static string Clear_Rating = "In Watcher: Context menu item to clear rating of movie, album or track";

        //movie
        public static string All_Movies = "In Watcher: option in watched drop-down of movies";
        public static string Only_Watched_Movies = "In Watcher: option in watched drop-down of movies";
        public static string Only_Unwatched_Movies = "In Watcher: option in watched drop-down of movies";
        public static string All_Languages = "In Watcher: option in language drop-down of movies";
        public static string All_Types = "In Watcher: option in type drop-down of movies";
        /// <summary>
        /// Modification_Date is one option of the movie sort-by drop-down, alongside the Title,
        /// Year, Runtime and Rating fields in the movie region. Those four also carry a \n, and
        /// this value does not.
        /// </summary>
        public static string Modification_Date = "In Watcher: option in sort-by drop-down of movies";
        public static string Connecting_To_YouTube = "In Watcher: Notification showing that the trailer is searched";
        public static string Previous_Movie = "In Watcher: Tooltip for the previous-movie button";
        public static string Next_Movie = "In Watcher: Tooltip for the next-movie button";
        public static string Random_Movie = "In Watcher: Context menu item to show random movie information";

        //series
        public static string All_TV_Series = "In Watcher: option in watched drop-down of series";
        public static string Only_Watched_TV_Series = "In Watcher: option in watched drop-down of series";
        public static string Only_Unwatched_TV_Series = "In Watcher: option in watched drop-down of series";
        public static string All_Episodes = "In Watcher: option in watched drop-down of series";
        public static string Only_Watched_Episodes = "In Watcher: option in watched drop-down of series";
        public static string Only_Unwatched_Episodes = "In Watcher: option in watched drop-down of series";
        /// <summary>
        /// Series, season, artist and track counts each repeat the pair rule. The _Found_Plural
        /// field carries {0} and the _Found field carries no marker, so both can be formatted with
        /// the same count argument.
        /// </summary>
        public static string TV_Series_Found_Plural = "In Watcher: label for amount of series found ({0} is a placeholder for the amount of series found, 0 or 1+)";
        public static string TV_Series_Found = "In Watcher: label for 1 series found";
        public static string Season_Found_Plural = "In Watcher: label for amount of seasons found ({0} is a placeholder for the amount of seasons found, 0 or 1+)";
        public static string Season_Found = "In Watcher: label for 1 season found";
        public static string Previous_TV_Series = "In Watcher: Tooltip for the previous-series button";
        public static string Next_TV_Series = "In Watcher: Tooltip for the next-series button";
        public static string Previous_Episode = "In Watcher: Tooltip for the previous-episode button";
        public static string Next_Episode = "In Watcher: Tooltip for the next-episode button";

        //music
        public static string View = "In Watcher: label in filter expander to switch between views";
        public static string All_Artists = "In Watcher: option in view drop-down of music";
        public static string All_Albums = "In Watcher: option in view drop-down of music";
        public static string Artist_Found_Plural = "In Watcher: label for amount of artists found ({0} is a placeholder for the amount of artists found, 0 or 1+)";
        public static string Artist_Found = "In Watcher: label for 1 artist found";
        public static string Track_Found_Plural = "In Watcher: label for amount of tracks found ({0} is a placeholder for the amount of tracks found, 0 or 1+)";
        public static string Track_Found = "In Watcher: label for 1 track found";
        public static string Previous_Artist = "In Watcher: Tooltip for the previous-artist button";
        public static string Next_Artist = "In Watcher: Tooltip for the next-artist button";
        public static string Unknown = "In Watcher: Placeholder when year is empty";
        #endregion

        #region Watcher Settings
        public static string Player = "In Watcher: label for player settings";
        public static string Mark_Watched = "In Watcher: label for watched settings";
        public static string Open_Files_Reverse = "In Watcher: content of checkbox in settings";
        #endregion

        #region Watcher Error Messages
        /// <summary>
        /// The trailer message is declared before its title. No initializer reads another field, so
        /// the order of these two lines has no effect on either value.
        /// </summary>
        public static string Error_No_Trailer_Msg = "In Watcher: Used in message box as message when no YouTube trailers could be found (Movie)";
        public static string Error_No_Trailer = "In Watcher: Used in message box as title when no YouTube trailers could be found (Movie)";
        #endregion
    }
}
