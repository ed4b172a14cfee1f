/*
 * Builds the single shared host. The config holds only the base coin amount when the host starts,
 * so tests see a config edited in advance. Run and Output capture console text. Tests share
 * statics and Console.Out, so parallel runs are turned off.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example's world, started once (Harmony patches are process-wide)
public static class World
{
    public const string ConfigPath = "BepInEx/config/Menthus.bepinex.plugins.BetterTrader.cfg";
    public static readonly Host Host = Start();

    private static Host Start()
    {
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText(ConfigPath, "[General]\nTrader Base Coin Amount = 1234\n");
        return new Host();
    }

    public static string Run(params string[] lines) => Output(() => lines.ToList().ForEach(Host.Run));

    public static string Output(Action action)
    {
        var output = new StringWriter();
        var previous = System.Console.Out;
        System.Console.SetOut(output);
        // Output written while the action runs goes to the StringWriter.
        action();
        System.Console.SetOut(previous);
        return output.ToString();
    }
}
