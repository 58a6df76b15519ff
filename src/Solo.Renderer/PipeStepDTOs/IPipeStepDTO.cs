namespace Solo.Renderer.PipeStepDTOs
{
    /// <summary>
    /// Marks a pipeline step; PipeStepJsonConverter writes and reads each step by its class name.
    /// </summary>
    public interface IPipeStepDTO
    {
    }
}
