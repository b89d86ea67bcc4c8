/*
 * Fetches a URL over HTTP with a new HttpClient per call, returning the body as text from Curl or
 * as bytes from Download; both throw on a non-success status.
 */
namespace upgrade;

public class NetTools
{
    public static async Task<string>Curl(string url)
    {
        using var client = new HttpClient();
        return await client.GetStringAsync(url);
    }
    public static async Task<byte[]>Download(string url)
    {
        using var client = new HttpClient();
        using var res = await client.GetAsync(url);
        res.EnsureSuccessStatusCode();
        using MemoryStream stream = new MemoryStream();
        await res.Content.CopyToAsync(stream);
        return stream.ToArray();
    }
}
