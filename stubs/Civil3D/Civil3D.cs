// Stand-in for Civil 3D, the host program, which is not rebuilt here: it loads the subassembly DLL
// named on the command line and calls its four methods in the order Civil 3D does.
using System;
using System.Reflection;

class Civil3D
{
    static void Main(string[] args)
    {
        Type type = Assembly.LoadFrom(args[0]).GetType("Subassembly.IP_Carriageway_Example_P02", true);
        object subassembly = Activator.CreateInstance(type);
        foreach (string call in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            type.GetMethod(call).Invoke(subassembly, null);
    }
}
