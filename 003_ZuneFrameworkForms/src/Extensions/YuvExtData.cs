using System;

namespace ZuneFramework.Extensions
{
    /// <summary>
    /// What a list item keeps of its frame, with the plate and location the user types in. The
    /// two strings are never null.
    /// </summary>
    public class YuvExtData
    {
        public DateTime When;
        public double Speed;
        public int PhotoIndex;
        public double Latitude;
        public double Longitude;

        private string plate = string.Empty;
        private string location = string.Empty;

        public string Plate
        {
            get { return plate; }
            set { plate = value ?? string.Empty; }
        }

        public string Location
        {
            get { return location; }
            set { location = value ?? string.Empty; }
        }
    }
}
