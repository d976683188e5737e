/*
 * Entry point of a console tool that takes a verb and a target from the command line and
 * dispatches to the helper classes for the services, the server executable and the config file.
 * Main picks the handler from the first argument. Each handler checks that a second argument
 * exists and picks the target from it, with all covering every target that verb supports. Matching
 * is exact and case-sensitive, arguments after the second are ignored, and a bad or missing
 * argument only prints a message.
 */
using System;
using System.Collections.Generic;

namespace SetupServiceHelper
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // Copies args into a list so the handlers can index command[0] as the verb and
            // command[1] as the target.
            List<String> command = new List<String>(args);

            // With no arguments nothing runs; running the tool bare prints Too few arguments.
            if (command.Count > 0)
            {
                switch (command[0])
                {
                    case "install":
                        Install(command);
                        break;
                    case "uninstall":
                        Uninstall(command);
                        break;
                    case "start":
                        Start(command);
                        break;
                    case "stop":
                        Stop(command);
                        break;
                    case "restructure":
                        Restructure(command);
                        break;
                    default:
                        CommandUnknown();
                        break;
                }
            }
            else
            {
                TooFewArguments();
            }
        }

        public static void CommandUnknown()
        {
            Console.WriteLine("Command unknown!");
        }

        public static void TooFewArguments()
        {
            Console.WriteLine("Too few arguments!");
        }

        public static void Install(List<String> command)
        {
            // Example: install with no target gives Count 1 and prints Too few arguments, while
            // install opc gives Count 2 and reaches the switch.
            if (command.Count > 1)
            {
                switch (command[1])
                {
                    case "opc":
                        OPC.Install();
                        break;
                    // all maps to the same call as opc, the only install target.
                    case "all":
                        OPC.Install();
                        break;
                    default:
                        CommandUnknown();
                        break;
                }
            }
            else
            {
                TooFewArguments();
            }
        }

        public static void Uninstall(List<String> command)
        {
            if (command.Count > 1)
            {
                switch (command[1])
                {
                    case "opc":
                        OPC.Uninstall();
                        break;
                    // all maps to the same call as opc, the only uninstall target.
                    case "all":
                        OPC.Uninstall();
                        break;
                    default:
                        CommandUnknown();
                        break;
                }
            }
            else
            {
                TooFewArguments();
            }
        }

        public static void Start(List<String> command)
        {
            if (command.Count > 1)
            {
                switch (command[1])
                {
                    case "backgroundservice":
                        BackgroundService.Start();
                        break;
                    case "opc":
                        OPC.Start();
                        break;
                    case "mda":
                        MDA.Start();
                        break;
                    // Runs the three starts in sequence, each waiting for its own service, so with
                    // the default 60-second setting this can block for up to three minutes. An
                    // exception escaping OPC.Start would end the sequence before MDA.Start runs.
                    case "all":
                        BackgroundService.Start();
                        OPC.Start();
                        MDA.Start();
                        break;
                    default:
                        CommandUnknown();
                        break;
                }
            }
            else
            {
                TooFewArguments();
            }
        }

        public static void Stop(List<String> command)
        {
            if (command.Count > 1)
            {
                switch (command[1])
                {
                    case "backgroundservice":
                        BackgroundService.Stop();
                        break;
                    case "opc":
                        OPC.Stop();
                        break;
                    case "mda":
                        MDA.Stop();
                        break;
                    // Stops in the same order as start all, each with its own wait.
                    case "all":
                        BackgroundService.Stop();
                        OPC.Stop();
                        MDA.Stop();
                        break;
                    default:
                        CommandUnknown();
                        break;
                }
            }
            else
            {
                TooFewArguments();
            }
        }

        public static void Restructure(List<String> command)
        {
            if (command.Count > 1)
            {
                switch (command[1])
                {
                    case "config":
                        Config.Restructure();
                        break;
                    // all maps to the same call as config, the only restructure target.
                    case "all":
                        Config.Restructure();
                        break;
                    default:
                        CommandUnknown();
                        break;
                }
            }
            else
            {
                TooFewArguments();
            }
        }
    }
}
