/*
 * Turns command-line arguments into one call on a CG object: the first picks the call, the next
 * four give host, port, project and scene.
 */
using System.Collections.Generic;
using Chameleon.API;

namespace MiddleMan
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var content = new Dictionary<string, TagData>();
            // Arguments from index 5 on are tags; Split with count 2 keeps later '=' in the value,
            // so "title=a=b" gives value "a=b", and a repeated key keeps its last value.
            for (int i = 5; i < args.Length; i++)
            {
                var pair = args[i].Split('=', 2);
                content[pair[0]] = new TagData { Value = pair[1] };
            }
            var cg = new CG();
            var port = int.Parse(args[2]);
            // An unknown first argument makes no call, though the port has already been parsed.
            switch (args[0])
            {
                case "online":
                    cg.SetOnline(args[1], port, args[3], args[4], content);
                    break;
                case "update":
                    cg.Update(args[1], port, args[3], args[4], content);
                    break;
                case "offline":
                    cg.SetOffline(args[1], port, args[3], args[4]);
                    break;
            }
        }
    }
}
