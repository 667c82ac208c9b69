using System;
using System.Text.RegularExpressions;
using HomeMedia_Main.logging;

namespace HomeMedia_Main.Series_Files
{
    /// <summary>
    /// This class represents an episode file path. It holds an absolute path, or the file name and a property which represents a failure during parsion due to unexpected file path format.
    /// </summary>
    public class FileModeEpisodePath
    {
        /// <summary>
        /// Holds whether the most recent parsing attempt for this object failed.
        /// </summary>
        private bool _failed;

        /// <summary>
        /// The path of the file
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// The series TV show file title
        /// </summary>
        public string ParsedSeriesTitle { get; private set; }

        /// <summary>
        /// The season
        /// </summary>
        public int ParsedSeason { get; private set; }

        /// <summary>
        /// The episode
        /// </summary>
        public int ParsedEpisode { get; private set; }

        /// <summary>
        /// The episode title (Actual episode name)
        /// </summary>
        public string ParsedEpisodeTitle { get; private set; }

        /// <summary>
        /// A value indicating whether the last call to Parse resulted in failure.
        /// </summary>
        public bool HasParseFailed
        {
            get
            {
                return this._failed;
            }
        }

        /// <summary>
        /// Crestes a new parsed file path object.
        /// </summary>
        /// <param name="path">Path that should be parsed.</param>
        public FileModeEpisodePath(string path)
        {
            this.Path = path;
        }

        /// <summary>
        /// Parses data from the file path stored in the current object.
        /// </summary>
        public void Parse()
        {
            // Cleared first because every step below only ever sets it to true, so a failure from
            // an earlier call would otherwise stick. Parsed values from an earlier call are not
            // cleared.
            this._failed = false;
            try
            {
                // With the built-in pattern enabled, the user patterns are tried only when it
                // fails or its match is rejected.
                if (Properties.Settings.Default.BUILT_IN_REGEX == true)
                {
                    // IgnorePatternWhitespace lets this pattern span lines. The alternatives are
                    // tried in order: 2-digit season and episode, then 1/2, 1/1 and 2/1. The empty
                    // separator option also accepts "105". Example: "Show - s01e05 - Pilot.mkv"
                    // gives series "Show", season 1, episode 5, title "Pilot".
                    Regex reg = new Regex(@"^.*?\\?(?<series>[^\\$]+?)\\?\s*-?\s*
                        s?((?<season>[0-9]\d)\s*(e|ep|x|\.|\\|)\s*(?<episode>[0-9]\d)|
                        (?<season>[0-9])\s*(e|ep|x|\.|\\|)\s*(?<episode>[0-9]\d)|
                        (?<season>[0-9])\s*(e|ep|x|\.|\\|)\s*(?<episode>[0-9])|
                        (?<season>[0-9]\d)\s*(e|ep|x|\.|\\|)\s*(?<episode>[0-9]))
                        \s*-?\.?\s*
                        (?<title>[^\\]*?)\.[^\.]*$",
                        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

                    Match match = reg.Match(this.Path);
                    if (match.Success)
                        this.MatchRegex(match);
                    else
                        this._failed = true;

                    if (this._failed == true)
                    {
                        foreach (string parser in Properties.Settings.Default.EPISODE_REGEX)
                        {
                            // An invalid user pattern throws here and leaves through the outer
                            // catch, so later patterns are not tried.
                            reg = new Regex(this.TransformToRegex(parser), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                            match = reg.Match(this.Path);
                            if (match.Success)
                            {
                                // Reset because MatchRegex can only set failure; if it rejects the
                                // match, the next pattern is tried.
                                this._failed = false;
                                this.MatchRegex(match);
                                if (this._failed == true)
                                    continue;
                                break;
                            }
                            else
                                this._failed = true;
                        }
                    }
                }
                else // Not build in regex
                {
                    // An empty pattern list counts as failure.
                    if (Properties.Settings.Default.EPISODE_REGEX.Count > 0)
                    {
                        foreach (string parser in Properties.Settings.Default.EPISODE_REGEX)
                        {
                            Regex regex = new Regex(this.TransformToRegex(parser), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                            Match m = regex.Match(this.Path);
                            if (m.Success)
                            {
                                this._failed = false;
                                this.MatchRegex(m);
                                if (this._failed == true)
                                    continue;
                                else
                                    break;
                            }
                            else
                                this._failed = true;
                        }
                    }
                    else
                        this._failed = true; //no regex
                }
                
            }
            catch (Exception e)
            {
                ErrorLogger.Log("FileModeEpisodePath.Parse; An error occurred while trying to parse episode file'", e);
                this._failed = true;
            }
        }

        /// <summary>
        /// This method recieves user regex - something similar to: "<series>/<season><episode>/<title>.<*>", transforms it to c# regex 
        /// - "^.*?\\?(?<series>[^\\$]+?)\\?/(?<season>[0-9]\d?)(?<episode>[0-9]+)/(?<title>[^\\]*?)\.[^\.]*$", and returns it.
        /// If an error occurred, the property _failed is set to true.
        /// </summary>
        /// <param name="parseStr">The user regex which should be transformed to c# regex</param>
        private string TransformToRegex(string parseStr)
        {
            // Escape turns each space into "\ " and leaves '<' and '>' alone, so the placeholders
            // survive and the space replacement below yields "\s*".
            parseStr = Regex.Escape(parseStr);
            // Only the end is anchored, so the match may start anywhere in the path.
            string result = parseStr + "$";
            bool seriesReplaced = false, seasonReplaced = false, episodeReplaced = false, titleReplaced = false;

            try
            {
                result = result.Replace(" ", @"s*");

                Regex getAllPatterns = new Regex("<.*?>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                // Tokens are read from the escaped string, before "$" was added.
                MatchCollection patterns = getAllPatterns.Matches(parseStr);
                foreach (Match pattern in patterns)
                {
                    switch (pattern.Value)
                    {
                        //things like <#>
                        case "<series>":
                            // Replace swaps every occurrence at once, so a repeated token needs no
                            // second pass.
                            if (seriesReplaced == false)
                            {
                                result = result.Replace("<series>", @"(?<series>[^\\$]+?)");
                            }
                            seriesReplaced = true;
                            break;
                        case "<season>":
                            if (seasonReplaced == false)
                                result = result.Replace("<season>", @"(?<season>[0-9]\d?)");
                            seasonReplaced = true;
                            break;
                        case "<episode>":
                            if (episodeReplaced == false)
                                result = result.Replace("<episode>", @"(?<episode>[0-9]+)");
                            episodeReplaced = true;
                            break;
                        case "<title>":
                            if (titleReplaced == false)
                                result = result.Replace("<title>", @"(?<title>[^\\]*?)");
                            titleReplaced = true;
                            break;
                        default:
                            // Any other token, such as "<*>" (escaped to "<\*>"), matches any text
                            // lazily.
                            result = result.Replace(pattern.Value, ".*?");
                            break;
                    }
                }

            }
            catch (Exception e)
            {
                ErrorLogger.Log("FileModeEpisodePath.TransformToRegex(); An error occurred while trying to transform user regex", e);
                this._failed = true;
            }

            return result;
        }

        /// <summary>
        /// This method sets the properties of this object based on parsing results of the regex match
        /// </summary>
        /// <param name="match">The file path match result for a paticular regex.</param>
        private void MatchRegex(Match match)// sets this.ParsedSeriesTitle...
        {
            // A dot before a non-space becomes a space, e.g. "The.Office" becomes "The Office". An
            // empty series is a failure.
            this.ParsedSeriesTitle = Regex.Replace(match.Groups["series"].Value, @"\.(?<1>[^\s])", " $1", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline).Trim();
            if (this.ParsedSeriesTitle.Equals(String.Empty))
                this._failed = true;

            try
            {
                // A group that did not take part has an empty Value, so int.Parse throws
                // FormatException and the parse fails. Season is set before episode is parsed, so
                // it may keep a value after a failure. Season 0 is accepted and episode 0 is not.
                this.ParsedSeason = int.Parse(match.Groups["season"].Value);
                this.ParsedEpisode = int.Parse(match.Groups["episode"].Value);
                if (this.ParsedEpisode == 0)
                    this._failed = true;
            }
            catch (InvalidCastException)
            {
                this._failed = true;
            }
            catch (FormatException)
            {
                this._failed = true;
            }
            catch (OverflowException)
            {
                this._failed = true;
            }

            // An empty title is not a failure.
            this.ParsedEpisodeTitle = Regex.Replace(match.Groups["title"].Value, @"\.(?<1>[^\s])", " $1", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline).Trim();
        }

        public override bool Equals(object other)
        {
            // A plain path string also compares equal, ignoring case.
            if (other is string)
                return ((string)other).ToLower().Equals(this.Path.ToLower());
            if (other is FileModeEpisodePath)
                return ((FileModeEpisodePath)other).Path.Equals(this.Path, StringComparison.OrdinalIgnoreCase);
            return false;
        }

        public override int GetHashCode()
        {
            // Lower-cased so that paths differing only in case hash alike, as Equals requires.
            return this.Path.ToLower().GetHashCode();
        }
    }
}
