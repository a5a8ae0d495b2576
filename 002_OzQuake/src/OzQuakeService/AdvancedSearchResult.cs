/*
 * Service reply with a list of quakes and a Count set separately from it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OzQuakeService
{ 
	[DataContract]
	public class AdvancedSearchResult
	{
		[DataMember]
		public List<OzQuakeModel.Quake> List { get; set; }

		[DataMember]
		public int Count { get; set; }
	}
}
