/*
 * App-wide fixed values: the date format for printed dates, a filter minimum, the app name, the
 * local database file name and the hex colours used in the UI.
 */
using Xamarin.Forms;

namespace Mellavio
{
    public static class Constants
    {
        /// <summary>
        /// A const, so the compiler folds it into each use site; changing it needs recompiling
        /// every reader.
        /// </summary>
        public const bool DEBUG = false;

        /// <summary>
        /// Used by the Printed*Date properties of OrderDetail.
        /// </summary>
        public static readonly string dateFormat = "MM/dd/yyyy";
        public static readonly int filterMin = 3;
        public static readonly string APP_NAME = "Project Management";
        public static readonly string dbName = "Mellavio_PM.db3";

        public static class Colors
        {
            public static readonly Color Primary = Color.FromHex("#2d6fb7");
            public static readonly Color Accent = Color.FromHex("#93bfe6");
            public static readonly Color Error = Color.FromHex("#ff3c00");
            public static readonly Color SelectedBackground = Color.FromHex("#e6e6e6");
        }

    }
}
