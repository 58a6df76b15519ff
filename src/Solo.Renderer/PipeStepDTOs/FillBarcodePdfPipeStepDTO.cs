/*
 * Pipeline step carrying barcode text, a signer stamp and an optional output file name. The two
 * strings start empty, but OutputFileName is null unless given.
 */
namespace Solo.Renderer.PipeStepDTOs
{
    internal sealed class FillBarcodePdfPipeStepDTO : IPipeStepDTO
    {
        public string BarCodeText { get; set; } = string.Empty;
        public string OutputFileName { get; set; }
        public string SignerStamp { get; set; } = string.Empty;
        
        public FillBarcodePdfPipeStepDTO()
        {
            // used to deserialize 
        }

        public FillBarcodePdfPipeStepDTO(
            string barCodeText, 
            string signerStamp, 
            string outputFileName = null)
        {
            BarCodeText = barCodeText;
            OutputFileName = outputFileName;
            SignerStamp = signerStamp;
        }
    }
}
