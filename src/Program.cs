using CreateSource.Services;
using CreateSource.Messages;
using CreateSource.Utilities;
using CreateSource.Validation;

namespace CreateSource 
{ 
    /// <summary>
    /// Entry point. Exits with code 0 on every path, including invalid input, unsupported models
    /// and duplicates, so callers cannot tell success from failure by exit code.
    /// </summary>
    public class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Message.InvalidArgumentLength();
                // The ConfigurationHelper constructor indexes args[0], so it must not run on an
                // empty array.
                System.Environment.Exit(0);
            }
            // For any first argument other than "Upgrade", the constructor already reads the model
            // list and the configuration file and creates the shared directory, before the
            // argument count is validated.
            ConfigurationHelper configurationHelper = new ConfigurationHelper(args);
            if(string.Equals(args[0], "Upgrade"))
            {
                if(configurationHelper.Upgrade())
                {
                    Message.UpgradeComplete();
                }
            }
            else
            {
                // Only one argument (USB) or two arguments (model and address) are accepted past
                // this point.
                if (!Validation.Validation.ValidateArgsLength(args))
                {
                    Message.InvalidArgumentLength();
                    System.Environment.Exit(0);
                }
                // The "(J)" marker is reported and then stripped, so the stripped model name is
                // the one checked against the supported list and stored.
                if (StringUtility.IsJapaneseModel(args[0]))
                {
                    Message.JapaneseModel();
                    args[0] = StringUtility.TrimJapaneseModel(args[0]);
                }
                // Check if model is supported
                if (!configurationHelper.CheckIfSupported(args[0]))
                {
                    Message.NotSupported();
                    System.Environment.Exit(0);
                }

                // Captured before the USB suffix is added, so in the network case it holds the
                // plain model name that PreCreateProcessNetwork may rename.
                string name = args[0];
                // Retrieve args count to know if USB or Network then process it
                switch (args.Length)
                {
                    // if only Model Name is provided then it is USB
                    case 1:
                        // Stringify model USB name (add USB at the end)
                        args[0] = StringUtility.ConcatStringUSB(args[0]);
                        // Pre-create process for duplicate checking
                        if (configurationHelper.PreCreateProcessUSB(args[0]))
                        {
                            // A duplicate USB entry has already been made the default by
                            // PreCreateProcessUSB, so nothing new is created.
                            Message.DuplicateUsbModel();
                            System.Environment.Exit(0);
                        }
                        // Try to create 
                        if (configurationHelper.ConfigSource(args[0], args[0]))
                        {
                            // The same string is passed as both name and model, so the model
                            // stored is also the " (USB)" form. RetrieveScannerType must find that
                            // exact string in the model list, or it throws.
                            Message.CreatedMessage(args[0], args[0], string.Empty);
                        }
                        break;
                    // if model and ip are provided then it is Network
                    case 2:
                        // Pre-create process for duplicate checking
                        if (!configurationHelper.PreCreateProcessNetwork(ref name, args[1]))
                        {
                            // False here means the same model and address already exist and were
                            // set as the default.
                            Message.DuplicateNetworkModelIp();
                            System.Environment.Exit(0);
                        }
                        // Try to create
                        if (configurationHelper.ConfigSource(name, args[0], args[1]))
                        {
                            Message.CreatedMessage(name, args[0], args[1]);
                        }
                        break;
                }
            }
        }
    }
}
