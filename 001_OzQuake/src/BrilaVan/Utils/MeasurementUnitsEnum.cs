/*
 * Two measurement systems with fixed numeric values, 0 and 1.
 */
namespace BrilaVan.Utils
{
	public enum MeasurementUnitsEnum
	{
		Metric = 0,
		Imperial = 1
	}
}
