/*
 * Pairs one measurement with one pattern; both start as non-null default objects.
 */
namespace ZenviVel.DataType
{
    public class CorrelationDataSet
    {
        public MeasureData ColorData { get; set; } = new MeasureData();

        public PatternData PattenData { get; set; } = new PatternData(0,0,0);

    }
}
