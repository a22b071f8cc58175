/*
 * Plain longitude and latitude pair that Program serialises to JSON.
 */
namespace XingDiSCX
{
    public class DtoLinePoint
    {
        public double Lon { get; set; }
        public double Lat { get; set; }
    }
}
