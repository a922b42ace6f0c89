/*
 * Pairs a row and column with a VerifyDataSet, which Newtonsoft.Json serializes under the key
 * "patterns".
 */
namespace ZenviVel.DataType
{
    public class UniformityBlockData
    {
        public int Row { get; set; }=0;
        public int Column { get; set; }=0;

        [Newtonsoft.Json.JsonProperty(PropertyName = "patterns")]
        public VerifyDataSet Data { get; set; } = new VerifyDataSet(); 

        public UniformityBlockData() 
        {
        }
    }
}
