/*
 * Lists the files on a download server's index page, reads a file's modification time and size
 * with a HEAD request, and saves a file to local disk. All three share one HttpClient built by the
 * static constructor, whose base address comes from Configure.Url, so relative paths resolve
 * against that server. Every call blocks on .Result except the final stream copy in Download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Upgrade
{
    public static class UpgradeToolsUtility
    {
        static UpgradeToolsUtility()
        {
            var handler = new HttpClientHandler()
            {
                UseProxy = false,
                MaxConnectionsPerServer = 200,
            };
            Client = new HttpClient(handler) { BaseAddress = new Uri(Configure.Url) };
        }
        private static HttpClient Client;
        public static Dictionary<string, string> GetFiles(string path = "ePay")
        {
            string Html = Client.GetAsync(path).Result.Content.ReadAsStringAsync().Result;

            var regex = @"<a\s+href=""([^""]+)"">([^<]+)</a>";
            var matches = Regex.Matches(Html, regex, RegexOptions.IgnoreCase);
            var Urls = new Dictionary<string, string>();
            foreach (Match match in matches)
            {
                // Each anchor maps its link text to its href, and a link text seen twice makes Add
                // throw.
                Urls.Add(match.Groups[2].Value, match.Groups[1].Value);
            }
            return Urls;
        }

        public static KeyValuePair<DateTime, long> GetFileInfo(string FileUrl)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, FileUrl);
            HttpResponseMessage response = Client.SendAsync(request).Result.EnsureSuccessStatusCode();
            var result = response.Content;
            // A missing Last-Modified header yields the default DateTimeOffset converted to local
            // time, and a missing length yields 0.
            return new KeyValuePair<DateTime, long>(result.Headers.LastModified.GetValueOrDefault().LocalDateTime, result.Headers.ContentLength.GetValueOrDefault());
        }
        public static async Task Download(string FileUrl)
        {
            try
            {
                // Keeps the text from the first slash on, so "ePay/a.zip" becomes "/a.zip"; a URL
                // without a slash makes Remove throw.
                var localPath = FileUrl.Remove(0, FileUrl.IndexOf('/'));
                var root = Path.GetFullPath(Path.DirectorySeparatorChar.ToString());
                var target = Path.GetFullPath(localPath);
                // The resolved target must sit under the current drive's root, or the download is
                // refused.
                if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Invalid file path: " + localPath);
                }
                using (var contentStream = Client.GetStreamAsync(FileUrl).Result)
                using (var fileStream = new FileStream(target, FileMode.Create, FileAccess.Write))
                {
                    await contentStream.CopyToAsync(fileStream);
                }
            }

            catch (HttpRequestException e)
            {
                Console.WriteLine("HTTP Request Error: " + e.Message);
                // The error is logged and rethrown so the caller still sees the failure.
                throw;
            }

            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                throw;
            }
        }
    }
}
