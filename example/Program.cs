/*
 * Joins the arguments into one text with single spaces, or uses a default greeting when there are
 * none, and exits with 1 if the framework cannot start from Example.xml beside the executable. The
 * VFS service is fetched only after Initialize succeeds, since the service provider is filled
 * during start-up. Data goes out through each named writable source and comes back through the
 * VFS's combined file listing, so the read loop sees files from both sources. The final log line
 * reports the VFS name and the generator's seed.
 */
using System;
using System.IO;
using Sollano.Framework.Core;
using Sollano.Framework.IO;

namespace Sollano.Framework.Example
{
    /// <summary>
    /// Starts the framework from Example.xml, stores a text in each file source of the VFS, reads
    /// the files back and draws a few reproducible numbers.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With the arguments a and b the text is "a b".
            string text = args.Length > 0 ? string.Join(" ", args) : "Hello from the framework";
            if (!IceFX.Initialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.xml")))
            {
                Console.WriteLine("The plugins did not start.");
                return 1;
            }

            IVFSService vfs = IceFX.ServiceProvider.GetService<IVFSService>();
            foreach (string source in new string[] { "Disk", "Memory" })
            {
                // The file is named after its source, for example Disk.txt, and disposing the
                // writer before the next source flushes the text to it.
                using (StreamWriter writer = new StreamWriter(vfs.GetWritableSource(source).CreateFile(source + ".txt")))
                {
                    writer.Write(text);
                }
                LogManager.Information("Stored the text in the source " + source);
            }

            // The pattern *.txt includes the files written above, so each stored text is printed
            // next to its file name.
            foreach (string file in vfs.GetFiles(".", true, "*.txt"))
            {
                using (StreamReader reader = new StreamReader(vfs.GetFile(file, false)))
                {
                    Console.WriteLine("{0}: {1}", file, reader.ReadToEnd());
                }
            }

            RandomEx random = RandomEx.Instance;
            // The arguments are evaluated left to right, so the three numbers are successive draws
            // below 100 from the one shared generator.
            Console.WriteLine("Numbers: {0} {1} {2}", random.GetInt32(100), random.GetInt32(100), random.GetInt32(100));
            LogManager.Information(string.Format("Read the files of the VFS {0} and drew numbers with seed {1}", vfs.Name, random.Seed));
            return 0;
        }
    }
}
