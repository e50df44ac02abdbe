/*
 * Helpers that decide from embedded XML lists whether a table or view is a system object left out
 * of deployment, and that convert between twips and screen pixels. The checks reload their
 * manifest resources on every call, select every sq:row element and compare attribute values
 * case-insensitively. Both conversions go through GetPixPerInch, which opens and releases a screen
 * device context on each call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using System.Reflection;

namespace SelleZo.Sequence.Deployment.Utility
{
    internal enum MeasureDirection
    {
        X,
        Y
    }

    internal static class Util
    {
        /// <summary>
        /// Manifest resource names must match the embedded files exactly, or no stream is found and
        /// loading fails.
        /// </summary>
        private static readonly string tableFileLocation = "SelleZo.Sequence.Deployment.DeploymentManagers.NonDeploymentSystemTables.xml";
        private static readonly string viewFileLocation = "SelleZo.Sequence.Deployment.DeploymentManagers.NonDeploymentSystemViews.xml";
        private static readonly string prefixFileLocation = "SelleZo.Sequence.Deployment.DeploymentManagers.NonDeploymentTablePrefixes.xml";
        /// <summary>
        /// Rows in all three files must use this namespace, which is bound to the prefix sq, for
        /// the //sq:row queries to match.
        /// </summary>
        private static readonly string ns = "http://pmnsoft.com/sequence/2008/03/sps";

        /// <summary>
        /// Null or empty names return false without reading any resource. The prefix list is tried
        /// first with a case-insensitive StartsWith, so a prefix "ab" matches "ABc". The table list
        /// then needs a whole-name match that ignores case. A row that lacks the attribute yields
        /// an empty string, which every name starts with.
        /// </summary>
        internal static bool CheckIfNonDeploymentSystemTable(string tableName)
        {
            if (!string.IsNullOrEmpty(tableName))
            {
                try
                {
                    XPathDocument xpd = null;
                    using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(prefixFileLocation))
                    {
                        xpd = new XPathDocument(s);
                    }

                    XPathNavigator xpn = xpd.CreateNavigator();
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xpn.NameTable);
                    nsmgr.AddNamespace("sq", ns);

                    XPathNodeIterator iterator = xpn.Select("//sq:row", nsmgr);

                    while (iterator.MoveNext())
                    {
                        string prefix = iterator.Current.GetAttribute("Name", string.Empty);

                        if (tableName.StartsWith(prefix, true, null))
                        {
                            return true;
                        }
                    }

                    using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(tableFileLocation))
                    {
                        xpd = new XPathDocument(s);
                    }

                    xpn = xpd.CreateNavigator();
                    nsmgr = new XmlNamespaceManager(xpn.NameTable);
                    nsmgr.AddNamespace("sq", ns);
                    iterator = xpn.Select("//sq:row", nsmgr);

                    while (iterator.MoveNext())
                    {
                        string name = iterator.Current.GetAttribute("TableName", string.Empty);

                        if (string.Compare(tableName, name, true) == 0)
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                    // Rethrows unchanged, so a missing resource or malformed XML reaches the
                    // caller instead of being read as false.
                    throw;
                }

            }
            return false;
        }

        internal static bool CheckIfNonDeploymentSystemView(string viewName)
        {
            if (!string.IsNullOrEmpty(viewName))
            {
                try
                {
                    XPathDocument xpd = null;
                    using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(viewFileLocation))
                    {
                        xpd = new XPathDocument(s);
                    }

                    XPathNavigator xpn = xpd.CreateNavigator();
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xpn.NameTable);
                    nsmgr.AddNamespace("sq", ns);

                    XPathNodeIterator iterator = xpn.Select("//sq:row", nsmgr);

                    while (iterator.MoveNext())
                    {
                        // Views are matched on the lowercase "name" attribute, unlike the
                        // "TableName" attribute that the table list uses.
                        string name = iterator.Current.GetAttribute("name", string.Empty);

                        if (string.Compare(viewName, name, true) == 0)
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                    throw;
                }

            }
            return false;
        }

        // Twips are units of 1/1440 of an inch
        internal static int ConvertTwipsToPixels(int twips, MeasureDirection direction)
        {
            // The cast truncates: 100 twips at 96 pixels per inch gives 9600 / 1440 = 6.67, which
            // is returned as 6.
            return (int)((double)twips * (double)GetPixPerInch(direction) / 1440.0);
        }

        // Twips are units of 1/1440 of an inch
        internal static int ConvertPixelsToTwips(int pixels, MeasureDirection direction)
        {
            // Also truncated: 1 pixel at 100 pixels per inch gives 1440 / 100 = 14.4, which is
            // returned as 14 twips.
            return (int)(pixels * 1440.0 / (double)GetPixPerInch(direction));
        }

        internal static int GetPixPerInch(MeasureDirection direction)
        {
            // Passing IntPtr.Zero gets the device context for the whole screen, and the same zero
            // window handle is given to ReleaseDC after the value is read.
            IntPtr hdc = GetDC(IntPtr.Zero);
            int pixPerInch;
            // X and Y read different capability indexes because horizontal and vertical resolution
            // can differ.
            if (direction == MeasureDirection.X)
            {
                pixPerInch = GetDeviceCaps(hdc, 88);
            }
            else
            {
                pixPerInch = GetDeviceCaps(hdc, 90);
            }

            ReleaseDC(IntPtr.Zero, hdc);
            return pixPerInch;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDC);
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int devCap);
    }
}
