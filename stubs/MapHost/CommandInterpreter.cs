// Stand-in for the mind-mapping host: the typed commands that do the user's and the host's part.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace MapHost
{
    /// <summary>Runs one command line against the host and returns the text to print.</summary>
    public class CommandInterpreter
    {
        public const string Help =
            "buttons | click <command> | parts | new | insert <part under Map Parts>\n" +
            "select <0 | 1 | 1.2 ...> | add <text> | edit <text> | set <name>=<value>\n" +
            "refresh | wait | print | quit";

        readonly HostApplication _host;

        public CommandInterpreter(HostApplication host)
        {
            _host = host;
            WaitTimeout = TimeSpan.FromSeconds(60);
        }

        public TimeSpan WaitTimeout { get; set; }

        /// <summary>Bad input gives "error: ..."; an exception from the add-in "exception: Type: message".</summary>
        public string Execute(string line)
        {
            line = (line ?? "").Trim();
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (name)
                {
                    case "": return "";
                    case "help": return Help;
                    case "buttons": return Buttons();
                    case "click": return Click(argument);
                    case "parts": return Parts();
                    case "new": _host.NewMap(true); return "new map opened, central topic selected";
                    case "insert": return Insert(argument);
                    case "select": return Select(argument);
                    case "add": return "added " + PathOf((MapTopic)Selected().AddSubTopic(argument)) + " " + argument;
                    case "edit": Selected().Text = argument; return "edited " + PathOf(Selected());
                    case "set": return Set(argument);
                    case "refresh": return Refresh();
                    case "wait": return Wait();
                    case "print": return Print();
                    default: return "error: unknown command '" + name + "' (try help)";
                }
            }
            catch (CommandException e)
            {
                return "error: " + e.Message;
            }
            catch (Exception e)
            {
                return "exception: " + Describe(e);
            }
        }

        public static string Describe(Exception e)
        {
            return e.GetType().FullName + ": " + e.Message;
        }

        /// <summary>"0" for a central topic, "2" for its second subtopic, "2.1" below that.</summary>
        public static string PathOf(MapTopic topic)
        {
            if (topic.Parent == null)
            {
                return "0";
            }
            string index = (topic.Parent.Children.IndexOf(topic) + 1).ToString();
            return topic.Parent.Parent == null ? index : PathOf(topic.Parent) + "." + index;
        }

        MapDocument ActiveMap()
        {
            MapDocument map = _host.ActiveMap;
            if (map == null)
            {
                throw new CommandException("no map is open (use new)");
            }
            return map;
        }

        MapTopic Selected()
        {
            MapTopic topic = ActiveMap().SelectedTopic;
            if (!topic.IsValid)
            {
                throw new CommandException("the selected topic was deleted (use select)");
            }
            return topic;
        }

        string Buttons()
        {
            var lines = new List<string>();
            foreach (RibbonItem tab in _host.Tabs)
            {
                if (tab.Items.Count == 0)
                {
                    lines.Add(tab.Title);
                }
                foreach (RibbonItem group in tab.Items)
                {
                    if (group.Items.Count == 0)
                    {
                        lines.Add(tab.Title + " > " + group.Title);
                    }
                    foreach (RibbonItem button in group.Items)
                    {
                        lines.Add(tab.Title + " > " + group.Title + " > " + button.Command.Caption + " [" + button.Command.Name + "]");
                    }
                }
            }
            return lines.Count == 0 ? "(no tabs)" : string.Join("\n", lines);
        }

        string Click(string name)
        {
            foreach (HostCommand command in _host.CommandList)
            {
                if (command.Name == name)
                {
                    return command.Invoke() ? "clicked " + name : name + " is disabled";
                }
            }
            throw new CommandException("no command named '" + name + "'");
        }

        string Parts()
        {
            string folder = _host.GetPath(Elnerex.MindManager.Interop.MmDirectory.mmDirectoryMapParts);
            var parts = new List<string>();
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                parts.Add(file.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/'));
            }
            parts.Sort(StringComparer.Ordinal);
            return parts.Count == 0 ? "(no map parts)" : string.Join("\n", parts);
        }

        string Insert(string part)
        {
            string folder = _host.GetPath(Elnerex.MindManager.Interop.MmDirectory.mmDirectoryMapParts);
            string file = Path.Combine(folder, part.Replace('/', Path.DirectorySeparatorChar));
            if (part.Length == 0 || !File.Exists(file))
            {
                throw new CommandException("no map part '" + part + "' (see parts)");
            }
            MapTopic inserted = ActiveMap().InsertMapPart(file, Selected());
            return "inserted " + part + " as " + PathOf(inserted);
        }

        string Select(string path)
        {
            MapTopic topic = ActiveMap().CentralTopic;
            if (path != "0")
            {
                foreach (string part in path.Split('.'))
                {
                    int index;
                    IList<MapTopic> children = topic.Children;
                    if (!int.TryParse(part, out index) || index < 1 || index > children.Count)
                    {
                        throw new CommandException("no topic at '" + path + "'");
                    }
                    topic = children[index - 1];
                }
            }
            ActiveMap().SelectedTopic = topic;
            return "selected " + path + " " + topic.Text;
        }

        string Set(string assignment)
        {
            int equals = assignment.IndexOf('=');
            if (equals < 1)
            {
                throw new CommandException("use set <name>=<value>");
            }
            string name = assignment.Substring(0, equals).Trim();
            string text = assignment.Substring(equals + 1).Trim();
            int number;
            object value = int.TryParse(text, out number) ? (object)number : text;
            MapTopic topic = Selected();
            topic.SetCustomPropertyValue(name, value);
            return "set " + name + "=" + text + " on " + PathOf(topic);
        }

        string Refresh()
        {
            MapTopic topic = Selected();
            HostBusinessType type = _host.FindBusinessType(topic.BusinessTypeUri);
            if (type == null)
            {
                throw new CommandException("the selected topic has no registered business type");
            }
            type.RaiseRefresh(ActiveMap(), topic);
            return "refresh raised for " + PathOf(topic);
        }

        string Wait()
        {
            Stopwatch clock = Stopwatch.StartNew();
            Thread.Sleep(500);
            while (true)
            {
                int refreshing = 0;
                foreach (MapDocument map in _host.OpenMaps)
                {
                    foreach (MapTopic topic in map.CentralTopic.SelfAndDescendants())
                    {
                        refreshing += topic.BusinessTypeVariationUri.Length > 0 ? 1 : 0;
                    }
                }
                if (refreshing == 0)
                {
                    return string.Format("done: no topic is refreshing ({0:0.0} s)", clock.Elapsed.TotalSeconds);
                }
                if (clock.Elapsed >= WaitTimeout)
                {
                    return string.Format("timed out after {0:0} s: {1} topic(s) still refreshing", clock.Elapsed.TotalSeconds, refreshing);
                }
                Thread.Sleep(200);
            }
        }

        string Print()
        {
            MapDocument map = ActiveMap();
            var text = new StringBuilder();
            PrintTopic(text, map.CentralTopic, 0, map.SelectedTopic);
            return text.ToString().TrimEnd('\n');
        }

        static void PrintTopic(StringBuilder text, MapTopic topic, int depth, MapTopic selected)
        {
            string indent = new string(' ', depth * 2);
            text.Append(indent).Append(PathOf(topic)).Append(' ').Append(topic.Text);
            text.Append(topic.BusinessTypeUri.Length > 0 ? " [web part]" : "");
            text.Append(topic.BusinessTypeVariationUri.Length > 0 ? " (refreshing)" : "");
            text.Append(topic.IsDirty ? " (edited)" : "");
            text.Append(topic == selected ? " (selected)" : "").Append('\n');
            if (topic.TextXHTML.Length > 0)
            {
                text.Append(indent).Append("    notes: ").Append(topic.TextXHTML.Replace("\r", "").Replace('\n', ' ')).Append('\n');
            }
            foreach (KeyValuePair<string, object> property in topic.Properties)
            {
                text.Append(indent).Append("    ").Append(property.Key).Append('=').Append(property.Value).Append('\n');
            }
            foreach (MapTopic child in topic.Children)
            {
                PrintTopic(text, child, depth + 1, selected);
            }
        }

        class CommandException : Exception
        {
            public CommandException(string message)
                : base(message)
            {
            }
        }
    }
}
