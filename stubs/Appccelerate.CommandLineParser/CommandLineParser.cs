// Stand-in for the Appccelerate.CommandLineParser package, which the registry here does not serve:
// the members the diagnostic tool calls. Positional arguments are taken in order; a switch is given
// as "-name" or "--longAlias". A missing required positional argument, an extra one or an unknown
// switch fails the parse with a message, and nothing is called back then.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Appccelerate.CommandLineParser
{
    public class Argument
    {
        internal string Name { get; set; }
        internal string LongAlias { get; set; }
        internal string Description { get; set; }
        internal bool IsRequired { get; set; }
        internal bool IsSwitch { get; set; }
        internal Action<string> Callback { get; set; }

        internal string Usage
        {
            get { return IsSwitch ? "-" + Name + (LongAlias == null ? "" : ", --" + LongAlias) : "<" + Name + ">"; }
        }
    }

    public class CommandLineConfiguration
    {
        internal CommandLineConfiguration(IList<Argument> arguments)
        {
            Arguments = arguments;
        }

        internal IList<Argument> Arguments { get; private set; }
    }

    public class CommandLineParserConfigurator
    {
        private readonly List<Argument> arguments = new List<Argument>();

        public static CommandLineParserConfigurator Create()
        {
            return new CommandLineParserConfigurator();
        }

        private CommandLineParserConfigurator Add(Argument argument)
        {
            arguments.Add(argument);
            return this;
        }

        private CommandLineParserConfigurator Last(Action<Argument> change)
        {
            change(arguments.Last());
            return this;
        }

        public CommandLineParserConfigurator WithPositional(Action<string> callback)
        {
            return Add(new Argument { Callback = callback });
        }

        public CommandLineParserConfigurator WithSwitch(string name, Action callback)
        {
            return Add(new Argument { Name = name, IsSwitch = true, Callback = value => callback() });
        }

        public CommandLineParserConfigurator HavingLongAlias(string longAlias)
        {
            return Last(a => a.LongAlias = longAlias);
        }

        public CommandLineParserConfigurator DescribedBy(string description)
        {
            return Last(a => a.Description = description);
        }

        public CommandLineParserConfigurator DescribedBy(string name, string description)
        {
            return Last(a => { a.Name = name; a.Description = description; });
        }

        public CommandLineParserConfigurator Required()
        {
            return Last(a => a.IsRequired = true);
        }

        public CommandLineConfiguration BuildConfiguration()
        {
            return new CommandLineConfiguration(arguments.ToList());
        }
    }

    public class ParseResult
    {
        public ParseResult(bool succeeded, string message)
        {
            Succeeded = succeeded;
            Message = message;
        }

        public bool Succeeded { get; private set; }
        public string Message { get; private set; }
    }

    public class CommandLineParser
    {
        private readonly CommandLineConfiguration configuration;

        public CommandLineParser(CommandLineConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public ParseResult Parse(string[] args)
        {
            var calls = new List<Action>();
            var positionals = new Queue<Argument>(configuration.Arguments.Where(a => !a.IsSwitch));
            foreach (string arg in args)
            {
                Argument argument = arg.StartsWith("-")
                    ? configuration.Arguments.FirstOrDefault(a => a.IsSwitch && (arg == "-" + a.Name || arg == "--" + a.LongAlias))
                    : positionals.Count > 0 ? positionals.Dequeue() : null;
                if (argument == null)
                    return new ParseResult(false, arg.StartsWith("-") ? "unknown switch '" + arg + "'" : "unexpected argument '" + arg + "'");
                calls.Add(() => argument.Callback(arg));
            }

            Argument missing = positionals.FirstOrDefault(a => a.IsRequired);
            if (missing != null)
                return new ParseResult(false, "required positional argument '" + missing.Name + "' is missing");

            calls.ForEach(call => call());
            return new ParseResult(true, null);
        }
    }

    public class Usage
    {
        public string Arguments { get; internal set; }
        public string Options { get; internal set; }
    }

    public class UsageComposer
    {
        private readonly CommandLineConfiguration configuration;

        public UsageComposer(CommandLineConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public Usage Compose()
        {
            var arguments = configuration.Arguments;
            return new Usage
            {
                Arguments = string.Concat(arguments.Select(a => a.IsRequired ? " " + a.Usage : " [" + a.Usage + "]")),
                Options = string.Join(Environment.NewLine, arguments.Select(a => a.Usage + Environment.NewLine + Indenter.IndentBy(a.Description, 4)))
            };
        }
    }

    public static class Indenter
    {
        public static string IndentBy(string text, int indentation)
        {
            string indent = new string(' ', indentation);
            return indent + (text ?? "").Replace(Environment.NewLine, Environment.NewLine + indent);
        }
    }
}
