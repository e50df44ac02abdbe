/*
 * Represents a four-part numeric version (major, minor, build, private), built either from the
 * file version resource of the running assembly or by parsing a dotted string. Once built, values
 * are not changed: both factory paths fill a fresh instance through the private parameterless
 * constructor and set the fields directly. Equality, hashing and the ordering operators all
 * compare the four parts in order from major down to private.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.Deployment
{
    internal class ProductVersion
    {
        private int productMajorPart;
        private int productMinorPart;
        private int productBuildPart;
        private int productPrivatePart;

        internal static readonly ProductVersion Empty = new ProductVersion(0, 0, 0, 0);

        /// <summary>
        /// Used with object initializers by GetCurrentVerion and TryParse, which assign the private
        /// fields directly.
        /// </summary>
        private ProductVersion() { }

        private ProductVersion(int productMajorPart, int productMinorPart, int productBuildPart, int productPrivatePart)
        {
            this.productMajorPart = productMajorPart;
            this.productMinorPart = productMinorPart;
            this.productBuildPart = productBuildPart;
            this.productPrivatePart = productPrivatePart;
        }

        internal static ProductVersion GetCurrentVerion()
        {
            // Reads the Win32 file version resource of the file the executing assembly was loaded
            // from, not the assembly version attribute, so the two can differ.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            return new ProductVersion()
                {
                    productMajorPart = fileVersionInfo.FileMajorPart,
                    productMinorPart = fileVersionInfo.FileMinorPart,
                    productBuildPart = fileVersionInfo.FileBuildPart,
                    productPrivatePart = fileVersionInfo.FilePrivatePart
                };
        }

        internal int ProductPrivatePart
        {
            get { return productPrivatePart; }
        }

        internal int ProductBuildPart
        {
            get { return productBuildPart; }
        }

        internal int ProductMajorPart
        {
            get { return productMajorPart; }
        }

        internal int ProductMinorPart
        {
            get { return productMinorPart; }
        }

        /// <summary>
        /// Yields false and a null version unless s has four numeric parts, each no larger than
        /// 65536. A number too big for Int32 makes Int32.Parse throw, and the catch turns that into
        /// a false result.
        /// </summary>
        internal static Boolean TryParse(string s, out ProductVersion version)
        {
            version = null;

            Regex regex = new Regex("^\\d+\\.\\d+\\.\\d+.\\d+$");

            bool success = regex.IsMatch(s);

            if (success)
            {
                version = new ProductVersion();

                string[] products = s.Split('.');

                try
                {
                    version.productMajorPart = Int32.Parse(products[0]);
                    version.productMinorPart = Int32.Parse(products[1]);
                    version.productBuildPart = Int32.Parse(products[2]);
                    version.productPrivatePart = Int32.Parse(products[3]);
                }
                catch
                {
                    success = false;
                    version = null;
                }

                // Parts above 65536 are rejected even though they fit in an Int32. For example,
                // 1.0.70000.0 parses but fails here.
                if (success && (version.ProductMajorPart > 65536 || version.ProductMinorPart > 65536 || version.ProductBuildPart > 65536 || version.ProductPrivatePart > 65536))
                {
                    success = false;
                    version = null;
                }
            }

            return success;
            
        }

        public override string ToString()
        {
            return String.Format("{0}.{1}.{2}.{3}", this.ProductMajorPart, this.ProductMinorPart, this.ProductBuildPart, this.ProductPrivatePart);
        }

        public override Boolean Equals(object obj)
        {
            ProductVersion inputProductVersion = obj as ProductVersion;

            // A null argument or one of another type gives false. Otherwise the check defers to
            // the part-by-part comparison in operator ==.
            return ReferenceEquals(inputProductVersion, null) ? false : this == (ProductVersion)obj;
        }

        public override int GetHashCode()
        {
            // ToString includes all four parts, so equal versions give equal strings and therefore
            // equal hash codes, which keeps hashing consistent with Equals.
            return this.ToString().GetHashCode();
        }


        /// <summary>
        /// Versions are equal only when all four parts match.
        /// </summary>
        public static Boolean operator ==(ProductVersion versionA, ProductVersion versionB)
        {
            return versionA.ProductMajorPart == versionB.ProductMajorPart
                && versionA.ProductMinorPart == versionB.ProductMinorPart
                && versionA.ProductBuildPart == versionB.ProductBuildPart
                && versionA.ProductPrivatePart == versionB.ProductPrivatePart;
        }

        public static Boolean operator !=(ProductVersion versionA, ProductVersion versionB)
        {
            return !(versionA == versionB);
        }

        public static Boolean operator <(ProductVersion versionA, ProductVersion versionB)
        {
            if (versionA.ProductMajorPart < versionB.ProductMajorPart
                || (versionA.ProductMajorPart == versionB.ProductMajorPart && versionA.ProductMinorPart < versionB.ProductMinorPart)
                || (versionA.ProductMajorPart == versionB.ProductMajorPart && versionA.ProductMinorPart == versionB.ProductMinorPart && versionA.ProductBuildPart < versionB.ProductBuildPart)
                || (versionA.ProductMajorPart == versionB.ProductMajorPart && versionA.ProductMinorPart == versionB.ProductMinorPart && versionA.ProductBuildPart == versionB.ProductBuildPart && versionA.ProductPrivatePart < versionB.ProductPrivatePart))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static Boolean operator >(ProductVersion versionA, ProductVersion versionB)
        {
            if (versionA.ProductMajorPart > versionB.ProductMajorPart
                || (versionA.ProductMajorPart == versionB.ProductMajorPart && versionA.ProductMinorPart > versionB.ProductMinorPart)
                || (versionA.ProductMajorPart == versionB.ProductMajorPart && versionA.ProductMinorPart == versionB.ProductMinorPart && versionA.ProductBuildPart > versionB.ProductBuildPart)
                || (versionA.ProductMajorPart == versionB.ProductMajorPart && versionA.ProductMinorPart == versionB.ProductMinorPart && versionA.ProductBuildPart == versionB.ProductBuildPart && versionA.ProductPrivatePart > versionB.ProductPrivatePart))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static Boolean operator <=(ProductVersion versionA, ProductVersion versionB)
        {
            // Built on > so the relations stay consistent: not greater means less or equal.
            return !(versionA > versionB);
        }

        public static Boolean operator >=(ProductVersion versionA, ProductVersion versionB)
        {
            // Built on < so that not less means greater or equal, matching the <= definition.
            return !(versionA < versionB);
        }
    }
}
