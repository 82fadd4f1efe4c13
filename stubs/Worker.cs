// Replacement of the worker library (Awesome.Worker.Base), which no registry serves: calls
// Elapsed() every period on a timer, logs what it throws, and stops on Dispose.
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
    public abstract class BaseWorker : IDisposable
    {
        private readonly string _name;
        private readonly Timer _timer;

        protected BaseWorker(string name, TimeSpan period, bool autoStart, ILogger logger)
        {
            _name = name;
            Logger = logger;
            _timer = new Timer(_ => Tick(), null, autoStart ? period : Timeout.InfiniteTimeSpan, period);
        }

        protected ILogger Logger { get; }

        public abstract void Elapsed();

        private void Tick()
        {
            try
            {
                Elapsed();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Воркер {Name} завершился с ошибкой", _name);
            }
        }

        public void Dispose() => _timer.Dispose();
    }
}
