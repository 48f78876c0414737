// Stand-in for the "lzip" zip plugin for Unity (static class lzip): zip work on System.IO.Compression, keeping the plugin's int return codes.
#pragma warning disable CS8981 // the plugin's class name is lower-case
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
    /// <summary>
    /// Extracts every entry of the zip (read from FileBuffer when that is given, else from
    /// zipArchive) under outPath, overwriting files. progress[0] counts the files extracted and
    /// proc[0] the compressed bytes handled so far; either array may be null. Returns 1 on
    /// success, -1 when the archive cannot be opened, -2 when an entry fails.
    /// </summary>
    public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] FileBuffer, int[] proc)
    {
        ZipArchive archive;
        try
        {
            Stream source = FileBuffer != null ? (Stream)new MemoryStream(FileBuffer, false) : File.OpenRead(zipArchive);
            archive = new ZipArchive(source, ZipArchiveMode.Read, false);
        }
        catch (Exception)
        {
            return -1;
        }

        using (archive)
        {
            if (progress != null && progress.Length > 0)
            {
                progress[0] = 0;
            }
            if (proc != null && proc.Length > 0)
            {
                proc[0] = 0;
            }
            try
            {
                string root = Path.GetFullPath(outPath);
                Directory.CreateDirectory(root);
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                    // Entries that would land outside outPath are skipped.
                    if (!target.StartsWith(root, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                    {
                        Directory.CreateDirectory(target);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                        if (progress != null && progress.Length > 0)
                        {
                            progress[0]++;
                        }
                    }
                    if (proc != null && proc.Length > 0)
                    {
                        proc[0] += (int)entry.CompressedLength;
                    }
                }
            }
            catch (Exception)
            {
                return -2;
            }
        }
        return 1;
    }

    /// <summary>
    /// Adds one file to zipArchive (to its end when append is true and the archive exists, else
    /// into a new archive), under fileName or, when that is empty, the file's own name. Returns 1
    /// on success, 0 on failure.
    /// </summary>
    public static int compress_File(int levelOfCompression, string zipArchive, string inFilePath, bool append, string fileName, string comment)
    {
        try
        {
            bool update = append && File.Exists(zipArchive);
            using (ZipArchive archive = ZipFile.Open(zipArchive, update ? ZipArchiveMode.Update : ZipArchiveMode.Create))
            {
                string entryName = string.IsNullOrEmpty(fileName) ? Path.GetFileName(inFilePath) : fileName;
                if (update)
                {
                    ZipArchiveEntry old = archive.GetEntry(entryName);
                    if (old != null)
                    {
                        old.Delete();
                    }
                }
                archive.CreateEntryFromFile(inFilePath, entryName, ToLevel(levelOfCompression));
                if (!string.IsNullOrEmpty(comment))
                {
                    archive.Comment = comment;
                }
            }
            return 1;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Zips every file under sourceDir into a new zipArchive; entry names are relative to
    /// sourceDir, or start with its folder name when includeRoot is true. Returns 1 on success, 0
    /// on failure.
    /// </summary>
    public static int compressDir(string sourceDir, int levelOfCompression, string zipArchive, bool includeRoot)
    {
        try
        {
            if (File.Exists(zipArchive))
            {
                File.Delete(zipArchive);
            }
            string root = Path.GetFullPath(sourceDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string prefix = includeRoot ? Path.GetFileName(root) + "/" : string.Empty;
            CompressionLevel level = ToLevel(levelOfCompression);
            using (ZipArchive archive = ZipFile.Open(zipArchive, ZipArchiveMode.Create))
            {
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    string relative = Path.GetRelativePath(root, file).Replace(Path.DirectorySeparatorChar, '/');
                    archive.CreateEntryFromFile(file, prefix + relative, level);
                }
            }
            return 1;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// The bytes of one entry of the zip (read from FileBuffer when that is given), or null when
    /// the archive or the entry is missing.
    /// </summary>
    public static byte[] entry2Buffer(string zipArchive, string entry, byte[] FileBuffer)
    {
        try
        {
            Stream source = FileBuffer != null ? (Stream)new MemoryStream(FileBuffer, false) : File.OpenRead(zipArchive);
            using (ZipArchive archive = new ZipArchive(source, ZipArchiveMode.Read, false))
            {
                ZipArchiveEntry found = archive.GetEntry(entry);
                if (found == null)
                {
                    return null;
                }
                using (Stream input = found.Open())
                using (MemoryStream output = new MemoryStream())
                {
                    input.CopyTo(output);
                    return output.ToArray();
                }
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Inflates a zlib-compressed buffer into outBuffer. Returns false (and leaves outBuffer) when
    /// the data is not valid.
    /// </summary>
    public static bool decompressBuffer(byte[] source, ref byte[] outBuffer)
    {
        byte[] result = decompressBuffer(source);
        if (result == null)
        {
            return false;
        }
        outBuffer = result;
        return true;
    }

    /// <summary>
    /// Inflates a zlib-compressed buffer; null when the data is not valid.
    /// </summary>
    public static byte[] decompressBuffer(byte[] source)
    {
        try
        {
            using (ZLibStream input = new ZLibStream(new MemoryStream(source, false), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static CompressionLevel ToLevel(int levelOfCompression)
    {
        if (levelOfCompression <= 0)
        {
            return CompressionLevel.NoCompression;
        }
        if (levelOfCompression <= 3)
        {
            return CompressionLevel.Fastest;
        }
        if (levelOfCompression >= 9)
        {
            return CompressionLevel.SmallestSize;
        }
        return CompressionLevel.Optimal;
    }
}
