using System.IO;
using Xunit;

// The stand-ins keep process-wide state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Input
{
    /// <summary>
    /// Writes what a device stand-in senses to a file and points its environment variable at it.
    /// </summary>
    public static void Write(string variable, params string[] lines)
    {
        string path = Path.Combine(Path.GetTempPath(), variable + ".txt");
        File.WriteAllLines(path, lines);
        System.Environment.SetEnvironmentVariable(variable, path);
    }
}
