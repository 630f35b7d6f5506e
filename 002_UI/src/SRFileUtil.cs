using System.IO;
using System.Threading;

public static class SRFileUtil
{
    public static void DeleteDirectory(string path)
    {
        try
        {
            Directory.Delete(path, true);
        }
        catch (IOException)
        {
            // Yields the time slice and retries once; a second IOException propagates.
            Thread.Sleep(0);
            Directory.Delete(path, true);
        }
    }
    
    public static string GetBytesReadable(long i)
    {
        // Sign prefix for negative values
        var prefix = i < 0 ? "-" : "";
        // The rest works on the size itself; the prefix carries the sign.
        if (i < 0) i = -i;
        // Determine the suffix and readable value
        string suffix;
        double readable;
        // Each shift leaves 10 extra bits for the final /1024 to turn into a fraction. For
        // example, 1536 becomes 1.5 KB, and 3,145,728 >> 10 = 3072, /1024 = 3 MB.
        if (i >= 0x1000000000000000) // Exabyte
        {
            suffix = "EB";
            readable = (i >> 50);
        }
        else if (i >= 0x4000000000000) // Petabyte
        {
            suffix = "PB";
            readable = (i >> 40);
        }
        else if (i >= 0x10000000000) // Terabyte
        {
            suffix = "TB";
            readable = (i >> 30);
        }
        else if (i >= 0x40000000) // Gigabyte
        {
            suffix = "GB";
            readable = (i >> 20);
        }
        else if (i >= 0x100000) // Megabyte
        {
            suffix = "MB";
            readable = (i >> 10);
        }
        else if (i >= 0x400) // Kilobyte
        {
            suffix = "KB";
            readable = i;
        }
        else
        {
            return i.ToString(prefix + "0 B"); // Byte
        }
        // Divide by 1024 to get fractional value
        readable = (readable / 1024);
        // Return formatted number with suffix
        return prefix + readable.ToString("0.### ") + suffix;
    }
}
