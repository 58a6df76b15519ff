/*
 * Holds a named file's bytes together with a MemoryStream over them. Only the id, name and bytes
 * take part in JSON, and disposing releases just the stream.
 */
using Newtonsoft.Json;
using Solo.Renderer.Toolbox.Extensions;

namespace Solo.Renderer.Models;

public sealed class AttachmentFile : IDisposable, IAsyncDisposable
{
    public Guid? Id { get; set; }
    public string FileName { get; set; } = string.Empty;

    [JsonIgnore]
    public Stream FileStream { get; set; }

    private byte[] _content = Array.Empty<byte>();

    public byte[] Content
    {
        get => _content;
        set
        {
            // Null becomes an empty array, and the stream is rebuilt over the new bytes after the
            // old one is disposed, so FileStream follows Content.
            _content = value ?? Array.Empty<byte>();
            RefreshStream();
        }
    }

    /// <summary>
    /// Measured on the stream, so it matches Content only while FileStream is the one built over
    /// it.
    /// </summary>
    public long FileSize => FileStream?.Length ?? 0;

    public AttachmentFile()
    {
        RefreshStream();
    }

    public AttachmentFile(string fileName, Stream fileStream)
    {
        FileName = fileName;
        Content = fileStream.ReadFully();
        FileStream = new MemoryStream(Content);
    }

    public AttachmentFile(Guid id, string fileName, Stream fileStream)
    {
        Id = id;
        FileName = fileName;
        Content = fileStream.ReadFully();
        FileStream = new MemoryStream(Content);
    }

    /// <summary>
    /// Json.NET uses this constructor, matching id, fileName and content by name.
    /// </summary>
    [JsonConstructor]
    public AttachmentFile(Guid? id, string fileName, byte[] content)
    {
        Id = id;
        FileName = fileName;
        Content = content ?? Array.Empty<byte>();
        FileStream = new MemoryStream(Content);
    }

    private void RefreshStream()
    {
        FileStream?.Dispose();
        FileStream = new MemoryStream(Content);
    }

    public void Dispose()
    {
        FileStream?.Dispose();
    }

    public async ValueTask DisposeAsync()
    {
        if (FileStream is not null)
        {
            await FileStream.DisposeAsync();
        }
    }
}
