using System;

namespace GarvoVex.Service
{
    internal static class Program
    {
        // Runs the report scheduler until Ctrl+C or the end of the input
        private static void Main()
        {
            ReportScheduler scheduler = new ReportScheduler(new Log4NetLogger(AppDomain.CurrentDomain.BaseDirectory));
            Console.CancelKeyPress += (sender, e) => scheduler.Stop();
            scheduler.Start();
            while (Console.ReadLine() != null) { }
            scheduler.Stop();
        }
    }
}
