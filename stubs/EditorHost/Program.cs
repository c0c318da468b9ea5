// The start: `mono build/EditorHost/EditorHost.exe [--project DIR] [--scene PATH] [--menu PATH] [--inspect PATH] [--frames N]
// [--click TEXT] [--hover TEXT] [--set NAME=VALUE] [--answer yes|no] [--drag PATH] [--drop TEXT]... [--play] [--input STEP]...`
// (input is applied in order after the first frames; --play then enters play mode and each --input step, see
// Host.PlayInput, is followed by N frames).
using System;
using System.Linq;
using System.Threading;
using UnityEditor;
using UnityEngine;

namespace EditorHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var frames = 10;
            string project = null, menu = null, inspect = null, scene = null;
            var input = new System.Collections.Generic.List<(string, string)>();
            var play = false;
            var playInput = new System.Collections.Generic.List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--project": project = value; i++; break;
                    case "--menu": menu = value; i++; break;
                    case "--frames": frames = int.Parse(value); i++; break;
                    case "--scene": scene = value; i++; break;
                    case "--inspect": inspect = value; i++; break;
                    case "--click": case "--hover": case "--set": case "--answer": case "--drag": case "--drop": input.Add((args[i], value)); i++; break;
                    case "--play": play = true; break;
                    case "--input": playInput.Add(value); i++; break;
                    default: Console.Error.WriteLine("Unknown argument " + args[i]); return 2;
                }
            }
            var printed = 0;
            if (project != null) Host.OpenProject(project);
            Console.WriteLine("Project: " + System.IO.Path.GetDirectoryName(Application.dataPath));
            Host.Start();
            Host.Pump(1); // the editor finishes loading (the load hooks' delayed calls) before anything is run
            Console.WriteLine("Parts loaded: " + string.Join(", ", Host.Parts.Select(a => a.GetName().Name)));
            Console.WriteLine("Menu items:");
            foreach (var item in Host.MenuItems.Keys) Console.WriteLine("  " + item);
            if (scene != null) UnityEditor.SceneManagement.EditorSceneManager.OpenScene(scene);
            Host.Frames(1); // the editor's first frame: what the load hooks put off (delayCall) runs before any user input
            if (menu != null)
            {
                Console.WriteLine("Menu: " + menu);
                Host.RunMenu(menu);
            }
            if (inspect != null) Host.Inspect(inspect);
            for (var i = 0; i < frames; i++)
            {
                Host.Pump(1);
                Thread.Sleep(10);
            }
            Host.RunInput(input, frames);
            if (play)
            {
                Host.EnterPlayMode();
                Host.Frames(frames);
                foreach (var step in playInput)
                {
                    Host.PlayInput(step);
                    Host.Frames(frames);
                }
            }
            Console.Write(Host.DescribeUI());
            if (play) Console.Write(Host.DescribePlay());
            UnityEditor.EditorApplication.Exit(0); // the Editor closes: its quitting hooks run
            Console.WriteLine("Log:");
            lock (Debug.Entries)
                foreach (var (type, message) in Debug.Entries.Skip(printed)) Console.WriteLine($"  [{type}] {message}");
            EditorApplication.Exit(0);
            return 0;
        }
    }
}
