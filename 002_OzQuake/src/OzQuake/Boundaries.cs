using System.Collections.Generic;
using SQLite;

namespace OzQuake
{
    /// <summary>
    /// A plate boundary layer of BoundariesCoords.db (e.g. "Subduction zone"); its lines are
    /// attached by BoundariesRepository after loading.
    /// </summary>
    public class MyLayer
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }

        [Ignore]
        public List<MyLine> Lines { get; } = new List<MyLine>();

        public void Add(MyLine line)
        {
            Lines.Add(line);
        }
    }

    /// <summary>
    /// One polyline of a layer; its points are attached after loading.
    /// </summary>
    public class MyLine
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int LayerId { get; set; }

        [Ignore]
        public List<MyPoint> Points { get; } = new List<MyPoint>();

        public void Add(double x, double y)
        {
            Points.Add(new MyPoint { LineId = Id, X = x, Y = y });
        }
    }

    /// <summary>
    /// A vertex of a line: X is the latitude and Y the longitude, as MapFragment reads them.
    /// </summary>
    public class MyPoint
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int LineId { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// A named boundary with the page that explains its type (see BoundariesRepository.BoundaryURL).
    /// </summary>
    public class MyBoundary
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
