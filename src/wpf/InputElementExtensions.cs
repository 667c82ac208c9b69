using System.Windows;
using System.Windows.Media;
namespace HomeMedia_Main.wpf
{
    /// <summary>
    /// Provides interface for FrameworkElement related extensions.
    /// </summary>
    public static class InputElementExtensions
    {
        /// <summary>
        /// Gets this element's targeted visual parent
        /// </summary>
        /// <typeparam name="T">The type of the targeted parent object</typeparam>
        /// <param name="childObject">This element</param>
        /// <returns>The parent visual if found, otherwise null</returns>
        public static T GetVisualParent<T>(this IInputElement childObject) where T : Visual
        {
            try
            {
                DependencyObject parent = childObject as DependencyObject;

                // GetParent accepts only visuals, so the walk stops at the first non-Visual. The
                // starting element is returned if it is already T.
                while (parent != null && !(parent is T) && parent is Visual)
                    parent = VisualTreeHelper.GetParent(parent);

                return parent as T;
            }
            catch { }
            // Any exception during the walk also yields null.
            return null;
        }
        /// <summary>
        /// Finds a visual element by name in the visual tree
        /// </summary>
        /// <typeparam name="T">The type of the searched element</typeparam>
        /// <param name="element">Searching in element</param>
        /// <param name="name">The name of the wanted element</param>
        /// <returns>Found element if found, otherwise null</returns>
        public static T FindName<T>(this Visual element, string name) where T : FrameworkElement
        {
            // An empty name returns null instead of matching unnamed elements.
            if (string.IsNullOrEmpty(name))
                return null;
            // Depth-first: each child is checked before its own subtree. The starting element
            // itself is never checked.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); ++i)
            {
                Visual childElement = VisualTreeHelper.GetChild(element, i) as Visual;

                if (childElement != null && childElement is T && name.Equals((childElement as T).Name))
                    return childElement as T;
                T foundElement = FindName<T>(childElement, name);

                if (foundElement != null)
                    return foundElement;
            }
            return null;
        }
    }
}
