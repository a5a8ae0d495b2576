/*
 * XML shapes for a list of active volcanoes, read and written with XmlSerializer.
 */
using System;
using System.Xml.Serialization;

namespace OzQuake
{
	[Serializable()]
	[XmlRoot("ActiveVolcanoes")]
    public class ActiveVolcanoes
    {
		/// <summary>
		/// With no array attributes, XmlSerializer expects a Volcanoes element holding one Volcano
		/// element per entry.
		/// </summary>
		public Volcano[] Volcanoes { get; set; }
	}

	[Serializable()]
	[XmlRoot("Volcano")]
	public class Volcano
	{
        [XmlElement(ElementName = "Name")]
		public string Name { get; set; }

		[XmlElement(ElementName = "Lon")]
		public double Longitude { get; set; }

		[XmlElement(ElementName = "Lat")]
		public double Latitude { get; set; }

		/// <summary>
		/// Must be a whole number in the XML.
		/// </summary>
		[XmlElement(ElementName = "Elevation")]
		public int Elevation { get; set; }

		[XmlElement(ElementName = "Description")]
		public string Description { get; set; }

		[XmlElement(ElementName = "Url")]
		public string Url { get; set; }
	}
}
