using System.Diagnostics;

namespace upgrade;

public class UpgradeManager
{
    /// <summary>
    /// Each path ends in a backslash because callers append names straight onto it; WWW, for
    /// example, is c:\www\ and TEMP is c:\www\temp\.
    /// </summary>
    public static readonly string DRIVE = @"c:\";
    public static readonly string WWW   = $"{DRIVE}www\\";
    public static readonly string TEMP  = $"{WWW}temp\\";
    public static readonly string WEBD  = $"{WWW}80\\";//www root physical path
    public static readonly string WEBR  = $"{WWW}wwwroot\\";//www root virtual path
    /// <summary>
    /// Counters shared with the animation threads in Upgrade: each tick reads index i or j modulo 8
    /// and then increments it, and a thread stops once its counter is set below zero.
    /// </summary>
    protected static int i = 0, j = 0;
    
    public async Task Upgrade(params string[] args)
    {
        // With no arguments the release is latest, which names both the zip to fetch and the
        // backup folder.
        var release = args.Length == 0 ? "latest" : args[0];

        // mkdir runs through cmd, so a folder that already exists only makes it print an error
        // into the log rather than throwing.
        ShellExec(DRIVE, "mkdir", TEMP);
        ShellExec(DRIVE, "mkdir", WEBD);// Create Web Server Directory if not exist
        ShellExec(DRIVE, "mkdir", WEBR);// Create Web Root Directory if not exist

        // The running programs are stopped before their files in WEBD are overwritten; taskkill's
        // error when none is running is only logged.
        ShellExec(DRIVE, "taskkill", "/f", "/im", "cli.exe");
        ShellExec(DRIVE, "taskkill", "/f", "/im", "ui.exe");

        // The timestamp and random query value make each request URL differ; the log line shows
        // only the text after the last slash, such as latest.zip?_=...
        var url = $"https://releases.example/main/{release}.zip?_={DateTime.Now:yyyyMMddHHmmss}_{Random.Shared.Next(0,999999)}";
        LogInfo("Downloading file : ... {0}\n",url.Split('/').Last());

        // Each tick moves the cursor up one line and rewrites it, so a single line animates; any
        // console exception ends the thread quietly.
        new Thread(()=>{
            try
            {
                while (i > -1)
                {
                    Console.SetCursorPosition(0,Console.CursorTop - 1);
                    LogInfo("Downloading [{0}]", @";:.*\-/|"[i++ % 8]);
                    Thread.Sleep(50);
                }
                Console.SetCursorPosition(0,Console.CursorTop + 1);
            }
            catch { }
        }).Start();

        // A timestamp plus a random number gives a fresh zip path, so the extraction folder
        // derived from it is new as well.
        var tmp = TEMP + $"{DateTime.Now:yyyyMMdd_HHmmss_}{Random.Shared.Next(0,999999999)}.zip";
        var zip = await NetTools.Download(url);

        // -1000 is below the loop bound of -1, so the download animation exits at its next check.
        i = -1000; // stop downloadin progrss animation
        
        new Thread(()=>{
            try
            {
                while (j > -1)
                {
                    Console.SetCursorPosition(0,Console.CursorTop - 1);
                    LogInfo("Writing to disk [{0}]", @";:.*\-/|"[j++ % 8]);
                    Thread.Sleep(50);
                }
                Console.SetCursorPosition(0,Console.CursorTop + 1);
            }
            catch { }
        }).Start();

        using var stream = File.Create(tmp);
        stream.Write(zip);
        stream.Flush();
        stream.Close();
        
        // j is stopped here the same way, ending the second animation; i is already below -1.
        i = j = -1000; // stop writing to disk progrss animation

        LogInfo("[COMPLETED] Downloaded file : ... {0}", tmp);

        Directory.CreateDirectory($"{tmp}.extracted");
        System.IO.Compression.ZipFile.ExtractToDirectory(tmp,$"{tmp}.extracted");
        // Hyphens replace colons in the time because colons cannot appear in Windows folder names;
        // the result names the backup folder shared by all six copy calls.
        var now = DateTime.Now.ToString("yyyy'-'MM'-'dd HH'-'mm'-'ss");
        
        // The dll, exe and dependency patterns match only files at the top of the package, since
        // CopyFiles does not recurse; js and css come from their own subfolders.
        CopyFiles($"{tmp}.extracted", "*.dll", $"{WWW}80-backup-{now}-brfore-upgrade-to-{release}\\", WEBD);//upgrade dll files
        CopyFiles($"{tmp}.extracted", "*.exe", $"{WWW}80-backup-{now}-brfore-upgrade-to-{release}\\", WEBD);//upgrade exe files
        CopyFiles($"{tmp}.extracted", "*.dep*", $"{WWW}80-backup-{now}-brfore-upgrade-to-{release}\\", WEBD);//upgrade dependencies files
        CopyFiles($"{tmp}.extracted\\js\\site", "*.js", $"{WWW}80-backup-{now}-brfore-upgrade-to-{release}\\js\\", $"{WEBR}js\\site\\");//upgrade js files
        CopyFiles($"{tmp}.extracted\\js\\site\\area", "*.js", $"{WWW}80-backup-{now}-brfore-upgrade-to-{release}\\js\\", $"{WEBR}js\\site\\area\\");//upgrade js files - area
        CopyFiles($"{tmp}.extracted\\css", "*.css", $"{WWW}80-backup-{now}-brfore-upgrade-to-{release}\\css\\", $"{WEBR}css\\");//upgrade css files

        // Scripts are applied before migrate; a missing file is skipped, and cli.exe's exit code
        // is not checked.
        if (File.Exists($"{tmp}.extracted\\scripts.sql")) { ShellExec(WWW, $"{WWW}80\\cli.exe", "run", $"{tmp}.extracted\\scripts.sql"); }
        if (File.Exists($"{tmp}.extracted\\scripts.sql.txt")) { ShellExec(WWW, $"{WWW}80\\cli.exe", "run", $"{tmp}.extracted\\scripts.sql.txt"); }
        ShellExec(WWW, $"{WWW}80\\cli.exe", "migrate");
        
        LogInfo("\n\n\n Upgrade is completed !!! ");
        
        // StartUI is awaited, so Upgrade finishes only after the cmd process started for ui.exe
        // exits.
        await Task.Run(StartUI);
        
    }

    public async Task StartUI()
    {
        await Task.Run(async () =>
        {
            // Any ui.exe started since Upgrade's own taskkill is stopped again before the new one
            // is launched.
            await ShellExecBackground(DRIVE, "taskkill", "/f", "/im", "ui.exe");
            await ShellExecBackground(@$"{WWW}80", @$"{WWW}80\ui.exe", "latest");
        });
        await Task.Delay(TimeSpan.FromSeconds(0.001));
    }
    
    /// <summary>
    /// Copies the top-level files of dir that match pattern into dest, first copying any same-named
    /// dest file into backup; a missing dir is skipped without error. dest and backup must end in a
    /// backslash because file names are appended directly.
    /// </summary>
    public void CopyFiles(string dir, string pattern, string backup, string dest)
    {
        try
        {
            if (Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir,pattern);
                Directory.CreateDirectory(dest); // create destination if not exist
                Directory.CreateDirectory(backup); // create backup if not exist
                foreach (var file in files)
                {
                    // Backslashes become slashes and the last segment is kept, so
                    // c:\www\temp\x.zip.extracted\a.dll yields a.dll.
                    var filename = string.Join("/",file.Split('\\')).Split('/').Last();
                    // A backup is taken only when a file is about to be overwritten, so the backup
                    // folder holds just the replaced files.
                    if (File.Exists(@$"{dest}{filename}"))
                    {
                        File.Copy(@$"{dest}{filename}", $"{backup}{filename}", true);
                    }
                    File.Copy(file, @$"{dest}{filename}", true);
                    LogInfo(" # copied file: {0} to {1}", filename, dest);
                    
                }
                
            }
        }
        catch (Exception ex)
        {
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            LogError("Error : "+ex);
            Console.ForegroundColor = ConsoleColor.White;
            throw; // a partly copied install stops the upgrade before the migrations
        }
    }

    /// <summary>
    /// Runs command through cmd /c in workingDirectory and blocks until it exits, logging stdout
    /// lines as they arrive and stderr lines afterwards; the exit code is not returned.
    /// </summary>
    public void ShellExec(string workingDirectory, string command, params string[] arguments)
    {
        if(!OperatingSystem.IsWindows())
            throw new("the call to this method is supported only on windows OS !");
        using var process = new Process();
        // Command and arguments are joined with spaces and wrapped in one pair of quotes after /c,
        // so arguments are not quoted one by one.
        process.StartInfo = new ProcessStartInfo
        {
            Arguments = $"/c \"{(command + " " + string.Join(" ", arguments).Trim()).Trim()}\"",
            FileName = "C:\\Windows\\System32\\cmd.exe",
            RedirectStandardInput = true,
            RedirectStandardError = true,
            RedirectStandardOutput = true,
            CreateNoWindow = true,
            UseShellExecute = false,
            LoadUserProfile = true,
            WorkingDirectory = workingDirectory,
            WindowStyle = ProcessWindowStyle.Hidden,
        };
        LogInfo("$> {0} {1}", command, string.Join(" ", arguments));
        process.Start();
        process.StandardInput.Flush();
        // Closing stdin right away gives the child end-of-input instead of leaving it waiting for
        // keyboard input.
        process.StandardInput.Close();
        // Standard error is read at the same time, so a child that fills it does not block.
        var errors = process.StandardError.ReadToEndAsync();
        while (!process.StandardOutput.EndOfStream)
        {
            Console.ForegroundColor = ConsoleColor.DarkGreen;
            var line = process.StandardOutput.ReadLine();
            LogInfo("{0}", line);
            Console.ForegroundColor = ConsoleColor.White;
        }

        // errors.Result blocks until the child closes stderr; the collected text is then split
        // back into lines.
        var errorLines = new StringReader(errors.Result);
        while (errorLines.Peek() > -1)
        {
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            var line = errorLines.ReadLine();
            LogInfo("{0}", line);
            Console.ForegroundColor = ConsoleColor.White;
        }
        process.WaitForExit();
    }

    
    /// <summary>
    /// Starts command through cmd /c using the shell with no redirection, and completes when that
    /// cmd process exits.
    /// </summary>
    public async Task ShellExecBackground(string workingDirectory, string command, params string[] arguments)
    {
        if(!OperatingSystem.IsWindows())
            throw new("the call to this method is supported only on windows OS !");
        using var process = new Process();
        process.StartInfo = new ProcessStartInfo
        {
            Arguments = $"/c \"{(command + " " + string.Join(" ", arguments).Trim()).Trim()}\"",
            FileName = "C:\\Windows\\System32\\cmd.exe",
            RedirectStandardInput = false,
            RedirectStandardError = false,
            RedirectStandardOutput = false,
            CreateNoWindow = true,
            UseShellExecute = true,
            LoadUserProfile = true,
            WorkingDirectory = workingDirectory,
            WindowStyle = ProcessWindowStyle.Normal,
        };
        LogInfo("$> {0} {1}", command, string.Join(" ", arguments));
        process.Start();
        await process.WaitForExitAsync();
    }
    
    /// <summary>
    /// The date format quotes its slashes so they print as slashes in every culture; a message with
    /// stray braces fails in string.Format and is dropped along with console errors.
    /// </summary>
    public void LogInfo(string msg, params object[] args)
    {
        try
        {
            Console.WriteLine("[{0}] {1}", DateTime.Now.ToString("dd'/'MM'/'yy HH:mm:ss"), string.Format(msg, args));
        }catch{} // ignore any exceptins
    }
    /// <summary>
    /// Works the same way as LogInfo but writes to standard error.
    /// </summary>
    public void LogError(string msg, params object[] args)
    {
        try
        {
            Console.Error.WriteLine("[{0}] {1}", DateTime.Now.ToString("dd'/'MM'/'yy HH:mm:ss"), string.Format(msg, args));
        }catch{}// ignore all exceptions
    }

}
