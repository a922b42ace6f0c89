/*
 * A named string payload; both strings start empty rather than null.
 */
namespace PelneZaContracts
{
    public class IPCTestPackage
    {
        public string Name { get; set; } = string.Empty;
        public string Payload { get; set; } = string.Empty;
    }
}
