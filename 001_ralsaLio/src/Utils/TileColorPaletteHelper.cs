/*
 * Supplies colour sets for tiles, each pairing a background, a text colour and a menu background.
 * GetColorPalettes returns nine of them in a fixed order for callers to choose from. NoWarehouse
 * and Search are separate sets built on the app's orange and gray constants, and neither is in
 * that list.
 */
using System.Collections.Generic;
using ralsaLio.Constants;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    public static class TileColorPaletteHelper
    {
        /// <summary>
        /// Each palette is an expression-bodied property, so every access builds a new struct
        /// value, and changing a palette that was returned does not affect later calls.
        /// </summary>
        private static TileColorPalette Red => new TileColorPalette {Background = Color.FromHex("ffebee"), Text = Color.FromHex("c62828"), MenuBackground = Color.FromHex("e57373")};

        private static TileColorPalette Pink => new TileColorPalette {Background = Color.FromHex("fce4ec"), Text = Color.FromHex("ad1457"), MenuBackground = Color.FromHex("f06292")};

        private static TileColorPalette Purple => new TileColorPalette {Background = Color.FromHex("f3e5f5"), Text = Color.FromHex("6a1b9a"), MenuBackground = Color.FromHex("ba68c8")};

        private static TileColorPalette Indigo => new TileColorPalette {Background = Color.FromHex("e8eaf6"), Text = Color.FromHex("283593"), MenuBackground = Color.FromHex("7986cb")};

        private static TileColorPalette Blue => new TileColorPalette {Background = Color.FromHex("e3f2fd"), Text = Color.FromHex("1565c0"), MenuBackground = Color.FromHex("64b5f6")};

        private static TileColorPalette Cyan => new TileColorPalette {Background = Color.FromHex("e0f7fa"), Text = Color.FromHex("00838f"), MenuBackground = Color.FromHex("4dd0e1")};

        private static TileColorPalette Teal => new TileColorPalette {Background = Color.FromHex("e0f2f1"), Text = Color.FromHex("00695c"), MenuBackground = Color.FromHex("4db6ac")};

        private static TileColorPalette Green => new TileColorPalette {Background = Color.FromHex("e8f5e9"), Text = Color.FromHex("2e7d32"), MenuBackground = Color.FromHex("81c784")};

        private static TileColorPalette Amber => new TileColorPalette {Background = Color.FromHex("fff8e1"), Text = Color.FromHex("dc9600"), MenuBackground = Color.FromHex("ffd54f")};

        private static TileColorPalette DeepOrange => new TileColorPalette {Background = Color.FromHex("fbe9e7"), Text = Color.FromHex("d84315"), MenuBackground = UIConstants.BaseOrangeColor};

        /// <summary>
        /// Returns the deep orange set. That set can only be reached through this property, because
        /// GetColorPalettes does not include it.
        /// </summary>
        public static TileColorPalette NoWarehouse => DeepOrange;

        /// <summary>
        /// Shares the deep orange text colour and the base orange menu colour, but uses the gray
        /// button colour as its background.
        /// </summary>
        public static TileColorPalette Search => new TileColorPalette {Background = UIConstants.GrayButtonColor, Text = Color.FromHex("d84315"), MenuBackground = UIConstants.BaseOrangeColor};

        public static List<TileColorPalette> GetColorPalettes()
        {
            // A new list is built on each call, so changing it has no effect on later results.
            return new List<TileColorPalette>
            {
                Red,
                Pink,
                Purple,
                Indigo,
                Blue,
                Cyan,
                Teal,
                Green,
                Amber
            };
        }
    }

    /// <summary>
    /// A value type, so each copy holds its own three colours.
    /// </summary>
    public struct TileColorPalette
    {
        public Color Background { get; set; }

        public Color Text { get; set; }

        public Color MenuBackground { get; set; }
    }
}
