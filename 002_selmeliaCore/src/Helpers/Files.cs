/*
 * Copies file contents. The PCLStorage overload opens both files and hands their streams to the
 * stream overload. That overload copies on a background task and reports completion or the first
 * exception through the returned task.
 */
using PCLStorage;
using System.IO;
using System.Threading.Tasks;

namespace selmelia.Core.Helpers
{
    public static class Files
    {
        /// <summary>
        /// The destination is opened read-write and truncated before copying, so a longer existing
        /// file keeps none of its trailing bytes.
        /// </summary>
        public static async Task Copy(IFile source, IFile destination)
        {
            using (var sourceStream = await source.OpenAsync(PCLStorage.FileAccess.Read)
                .ConfigureAwait(false))
            {
                using (var destinationStream = await destination.OpenAsync(PCLStorage.FileAccess.ReadAndWrite)
                    .ConfigureAwait(false))
                {
                    destinationStream.SetLength(0);
                    // The copy is awaited inside both using blocks, so neither stream is disposed
                    // until it has finished.
                    await Copy(sourceStream, destinationStream)
                        .ConfigureAwait(false);
                }
            }
        }

        public static Task Copy(Stream sourceStream, Stream destinationStream)
        {
            // The returned task completes only after the loop and Flush finish. An exception from
            // Read, Write or Flush faults it instead of being lost inside StartNew.
            var tcs = new TaskCompletionSource<bool>();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // A 5000-byte source is copied in chunks of 2048, 2048 and 904 bytes; the loop
                    // ends when Read returns 0.
                    var buf = new byte[2048];
                    int nRead;
                    while ((nRead = sourceStream.Read(buf, 0, buf.Length)) > 0)
                    {
                        destinationStream.Write(buf, 0, nRead);
                    }

                    destinationStream.Flush();
                    tcs.TrySetResult(true);
                }
                catch (System.Exception e)
                {
                    tcs.TrySetException(e);
                }
            }).ConfigureAwait(false);

            return tcs.Task;
        }
    }
}
