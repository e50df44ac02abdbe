/*
 * Nine static functions, each taking one object argument and marked with the "Mathematic"
 * category. Count is declared to return int and the rest return double. As written, every body
 * returns zero whatever argument it is given.
 */
using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.Statistics
{
    static class StatisticsTree
    {
        /// <summary>
        /// The Category attribute is the only metadata on these methods, and all nine share the
        /// same value.
        /// </summary>
        [Category("Mathematic")]
        public static int Count(object parameter)
        {
            return 0;
        }

        [Category("Mathematic")]
        public static double Sum(object parameter)
        {
            return 0;
        }

        [Category("Mathematic")]
        public static double Max(object parameter)
        {
            return 0;
        }

        [Category("Mathematic")]
        public static double Min(object parameter)
        {
            return 0;
        }

        [Category("Mathematic")]
        public static double Avg(object parameter)
        {
            return 0;
        }

        [Category("Mathematic")]
        public static double Var(object parameter)
        {
            return 0;
        }

        [Category("Mathematic")]
        public static double VarP(object parameter)
        {
            return 0;
        }

        [Category("Mathematic")]
        public static double StDev(object parameter)
        {
            return 0;
        }

        [Category("Mathematic")]
        public static double StDevP(object parameter)
        {
            return 0;
        }
    }
}
