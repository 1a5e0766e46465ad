using log4net.Config;

[assembly: log4net.Config.XmlConfigurator(ConfigFile = @"Configuration\log4net.config", Watch = true)]
