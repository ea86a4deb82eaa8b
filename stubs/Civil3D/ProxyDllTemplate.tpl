// Stand-in for the ProxyDllTemplate.tpl that Civil 3D keeps beside its executable. The real one runs the
// subassembly's XAML workflow in Civil 3D's runtime; each call here only names itself and the values put in.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        static void Write(string call)
        {
            System.Console.WriteLine(call + " %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%");
        }

        public void Draw() { Write("Draw"); }
        public void GetLogicalNames() { Write("GetLogicalNames"); }
        public void GetInputParameters() { Write("GetInputParameters"); }
        public void GetOutputParameters() { Write("GetOutputParameters"); }
    }
}
