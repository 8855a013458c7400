namespace DocumentServer.Windows.Services;

public class LogService(string logPath)
{
    private readonly object _lock = new();

    public void Info(string message) => Write("INFO", message);

    public void Error(string message, Exception ex) => Write("ERROR", $"{message}{Environment.NewLine}{ex}");

    private void Write(string level, string message)
    {
        lock (_lock)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(logPath)!);
            File.AppendAllText(logPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message}{Environment.NewLine}");
        }
    }
}
