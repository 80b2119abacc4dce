// Stand-in for the $P point-cloud gesture recognizer library (namespace PDollarGestureRecognizer):
// reads a gesture from the $P XML form,
// <Gesture Name="..."><Stroke><Point X="..." Y="..." .../>...</Stroke>...</Gesture>;
// each Stroke element gets its own stroke id (from 0); Points before any Stroke count as stroke 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace PDollarGestureRecognizer
{
    public static class GestureIO
    {
        public static Gesture ReadGestureFromXML(string xml)
        {
            List<Point> points = new List<Point>();
            string gestureName = string.Empty;
            int currentStrokeIndex = -1;
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    switch (reader.Name)
                    {
                        case "Gesture":
                            gestureName = reader.GetAttribute("Name") ?? string.Empty;
                            break;
                        case "Stroke":
                            currentStrokeIndex++;
                            break;
                        case "Point":
                            int stroke = Math.Max(0, currentStrokeIndex);
                            points.Add(new Point(
                                float.Parse(reader.GetAttribute("X"), CultureInfo.InvariantCulture),
                                float.Parse(reader.GetAttribute("Y"), CultureInfo.InvariantCulture),
                                stroke));
                            break;
                    }
                }
            }
            return new Gesture(points.ToArray(), gestureName);
        }
    }
}
