/*
 * A console command: its name, its help text and an action given the console and an argument
 * array. ToString gives the help line "name - description".
 */
namespace BetterTrader
{
    public class ConsoleCommand
    {
        public string command;
        public string description;
        public System.Action<Console, string[]> action;

        public ConsoleCommand(string command, string description, System.Action<Console, string[]> action)
        {
            this.command = command;
            this.description = description;
            this.action = action;
        }

        public override string ToString()
        {
            return $"{command} - {description}";
        }
    }
}
