/*
 * Turns level text into a short Base64 string and back. Writing takes the UTF-8 bytes, deflates
 * them at the smallest size and encodes them as Base64; reading reverses those steps.
 */
using System.IO.Compression;
using System.Text;

namespace ChessKnocker;

/// <summary>
/// The encoding of .lvlx level files: the text deflated, then in Base64.
/// </summary>
internal class Encryptor
{
    public static Encryptor Instance { get; } = new();

    private Encryptor()
    {
    }

    public string ShortenAndEncrypt(string content)
    {
        using var ms = new MemoryStream();
        // The deflate stream is closed before ToArray, so its last block reaches the memory
        // stream.
        using (var deflate = new DeflateStream(ms, CompressionLevel.SmallestSize))
            deflate.Write(Encoding.UTF8.GetBytes(content));
        return Convert.ToBase64String(ms.ToArray());
    }

    public string DecryptAndExpand(string content)
    {
        using var deflate = new DeflateStream(new MemoryStream(Convert.FromBase64String(content)), CompressionMode.Decompress);
        using var reader = new StreamReader(deflate, Encoding.UTF8);
        return reader.ReadToEnd();
    }
}
