/*
 * Holds a position and size, used to compare the current virtual screen area, which spans all
 * monitors, with the area kept in application settings. ScreenAreaChanged reads both. When they
 * differ it overwrites and saves the stored values. So after a layout change, the first call
 * returns true and later calls return false until the area changes again.
 */
using System;
using System.Windows;

namespace ParticipantList
{
    class WindowDimensions
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public WindowDimensions(double left = 0, double top = 0, double width = 0, double height = 0) {
            Top = top;
            Left = left;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Compares all four doubles exactly; b must not be null or the property reads throw.
        /// </summary>
        public bool Equals(WindowDimensions b) {
            if (Top == b.Top &&
                Left == b.Left &&
                Width == b.Width &&
                Height == b.Height) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// VirtualScreenLeft and Top can be negative when a monitor sits left of or above the
        /// primary one.
        /// </summary>
        public static WindowDimensions GetScreenArea() {
            return new WindowDimensions(
                SystemParameters.VirtualScreenLeft,
                SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth,
                SystemParameters.VirtualScreenHeight);
        }

        public static Boolean ScreenAreaChanged() {
            WindowDimensions screenArea = GetScreenArea();
            WindowDimensions storedScreenArea = new WindowDimensions(
                Properties.Settings.Default.ScreenLeft,
                Properties.Settings.Default.ScreenTop,
                Properties.Settings.Default.ScreenWidth,
                Properties.Settings.Default.ScreenHeight);

            // Any difference in any of the four values counts as a change.
            if (!screenArea.Equals(storedScreenArea)) {
                Properties.Settings.Default.ScreenLeft = screenArea.Left;
                Properties.Settings.Default.ScreenTop = screenArea.Top;
                Properties.Settings.Default.ScreenWidth = screenArea.Width;
                Properties.Settings.Default.ScreenHeight = screenArea.Height;
                // Saving before returning true makes the change report once rather than on every
                // call.
                Properties.Settings.Default.Save();
                return true;
            }
            else {
                return false;
            }
        }
    }
}
