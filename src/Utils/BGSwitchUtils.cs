/*
 * Collects the source strings of the Image and ButtonEx icons whose path contains the skin folder
 * as a segment, walking the logical tree recursively.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PC8824.Themes;

namespace PC8824.Utils
{
    public class BGSwitchUtils
    {
        /// <summary>
        /// The paths of the images and ButtonEx icons under root that lie in the skin folder.
        /// </summary>
        public static List<string> GetAllImageAndButtonExPaths(DependencyObject root, string skinFolder)
        {
            List<string> paths = new List<string>();
            foreach (object child in LogicalTreeHelper.GetChildren(root))
            {
                // An Image gives its Source, any other child gives an Icon only if it is a
                // ButtonEx, and everything else yields null and is skipped.
                ImageSource source = child is Image image ? image.Source : (child as ButtonEx)?.Icon;
                string path = source?.ToString();
                // Matching "/folder/" with both slashes keeps "blue" from matching "darkblue"; the
                // test is case-sensitive.
                if (path != null && path.Contains("/" + skinFolder + "/"))
                {
                    paths.Add(path);
                }
                // LogicalTreeHelper.GetChildren also returns plain content such as strings, which
                // fail this test and end that branch.
                if (child is DependencyObject element)
                {
                    paths.AddRange(GetAllImageAndButtonExPaths(element, skinFolder));
                }
            }
            return paths;
        }
    }
}
