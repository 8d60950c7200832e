/*
 * Holds one drawing command and its points; the point list starts empty so callers can add to it
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace EvsaNia.Meeting
{
    public class GraffitiBean
    {
        public GraffitiBean()
        {
            PointsCollection = new List<Point>();
        }

        public String command { get; set; }
        public List<Point> PointsCollection { get; set; }

    }
}
