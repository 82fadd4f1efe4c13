// Replacement of the plug-in SDK (Plugin.Sdk), which no registry serves: the attributes and
// interfaces the plug-in uses, and the XML configuration service that the plug-in's config extends.
using System;
using System.IO;
using System.Xml.Serialization;
using LazyCache;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Attributes
{
    /// <summary>Marks a class that the plug-in creates as soon as it starts.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute
    {
    }
}

namespace Plugin.Sdk.Interfaces
{
    public interface IEventsHandler : IDisposable
    {
    }

    public interface IWorker : IDisposable
    {
    }

    public interface IGeneralConstantsService
    {
        int PluginLicenseModuleId { get; }
        string ReleaseVersion { get; }
        string SentryDsn { get; }
        string ElkUrl { get; }
        string ProjectName { get; }
        string ReleaseType { get; }
    }
}

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Reads the config from ConfigFileName in the plug-in's config folder, else from
    /// BaseConfigFileName there, else takes GetDefaultConfig(); the result is cached until Save.
    /// </summary>
    public abstract class BaseConfigurationService<T>
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T));
        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;

        protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        {
            _integrationService = integrationService;
            _appCache = appCache;
            _logger = logger;
        }

        protected abstract string BaseConfigFileName { get; }
        protected abstract string ConfigFileName { get; }

        protected abstract T GetDefaultConfig();

        private string PathOf(string fileName) => Path.Combine(_integrationService.ConfigsDirectory, fileName);

        public T Get() => _appCache.GetOrAdd(PathOf(ConfigFileName), Load);

        private T Load()
        {
            foreach (var path in new[] { PathOf(ConfigFileName), PathOf(BaseConfigFileName) })
            {
                if (!File.Exists(path))
                    continue;
                _logger.Information("Конфигурация читается из {Path}", path);
                using (var stream = File.OpenRead(path))
                    return (T)Serializer.Deserialize(stream);
            }
            return GetDefaultConfig();
        }

        public void Save(T config)
        {
            var path = PathOf(ConfigFileName);
            Directory.CreateDirectory(_integrationService.ConfigsDirectory);
            using (var stream = File.Create(path))
                Serializer.Serialize(stream, config);
            _appCache.Add(path, config);
        }
    }
}
