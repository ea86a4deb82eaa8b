using System;
using System.Reflection;
using System.CodeDom.Compiler;

namespace Subassembly
{
	internal class IP_Carriageway_Example_P02
	{
	    static object _subassemblyProxy = null;

	    static MethodInfo _DrawMethod = null;
	    static MethodInfo _GetLogicalNamesMethod = null;
	    static MethodInfo _GetInputParametersMethod = null;
	    static MethodInfo _GetOutputParametersMethod = null;

	    /// <summary>
	    /// Runs once per process. It rebuilds the proxy DLL from the template when the DLL is
	    /// missing or older than the template. If the template is missing, an existing DLL is
	    /// loaded as it stands.
	    /// </summary>
	    static IP_Carriageway_Example_P02()
	    {
	        string executingDLLPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
	        string proxyDLLPath = System.IO.Path.Combine(executingDLLPath, "f9ef09c7bf2d4626a7c771bb17dd44da_Proxy.dll");
	        string executablePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
	        string templatePath = System.IO.Path.Combine(executablePath, "ProxyDllTemplate.tpl");
	        bool needCompile = false;
	        if (!System.IO.File.Exists(proxyDLLPath))
	        {	// If the proxy DLL does NOT exist, then we need to compile it
	            needCompile = true;
	        }
	        else
	        {
	            if(!System.IO.File.Exists(templatePath))
	            {
	                InitializeMethods(proxyDLLPath);
	                return;
	            }
	            else
	            {
	                DateTime proxyDLLWriteTime = System.IO.File.GetLastWriteTime(proxyDLLPath);
	                DateTime templateWriteTime = System.IO.File.GetLastWriteTime(templatePath);
	                // Equal write times count as up to date, so no rebuild happens.
	                if(proxyDLLWriteTime < templateWriteTime)
	                {	// If the proxy DLL is older than the template, then we also need to compile it
	                    needCompile = true;
	                }
	            }
	        }
	        if(needCompile)
	        {
	            string proxyDLLTemplate = System.IO.File.ReadAllText(templatePath);
	            // The class name substituted here must match the type name looked up in
	            // InitializeMethods.
	            string sourceCodes = proxyDLLTemplate.Replace("%SubassemblyClassName_Proxy%", "IP_Carriageway_Example_P02");
	            sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "f9ef09c7bf2d4626a7c771bb17dd44da");
	            sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.4.2119.0");
	            string[] assembliesReferenced = { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
	            // The old DLL is removed before compiling. If compilation then throws, no outdated
	            // DLL is left to be loaded on a later run.
	            if(System.IO.File.Exists(proxyDLLPath))
	            {
	                System.IO.File.Delete(proxyDLLPath);
	            }
	            CompileCodes(sourceCodes, assembliesReferenced, proxyDLLPath);

	        }
	        InitializeMethods(proxyDLLPath);
	    }

	    private static void InitializeMethods(string dllFile)
	    {
	        // Any load or reflection failure is swallowed. The method fields and the proxy
	        // instance then stay null, and the public methods throw when called.
	        try
	        {
	            Assembly proxyDLL = Assembly.LoadFrom(dllFile);
	            Type subassemblyProxyType = proxyDLL.GetType("Autodesk.SubassemblyComposer.CivilRuntime.IP_Carriageway_Example_P02", true);
	            _DrawMethod = subassemblyProxyType.GetMethod("Draw");
	            _GetLogicalNamesMethod = subassemblyProxyType.GetMethod("GetLogicalNames");
	            _GetInputParametersMethod = subassemblyProxyType.GetMethod("GetInputParameters");
	            _GetOutputParametersMethod = subassemblyProxyType.GetMethod("GetOutputParameters");
	            _subassemblyProxy = Activator.CreateInstance(subassemblyProxyType);

	        }
	        catch(Exception)
	        {
	        }
	    }

		private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
		{
			// The third argument requests debug information for the generated assembly.
			var compileParameter = new CompilerParameters(assembliesReferenced, outputDLLPath, true) 
			{
				GenerateExecutable = false 
			};
	        using (var codeProvider = new Microsoft.CSharp.CSharpCodeProvider())
	        {
	            var results = codeProvider.CompileAssemblyFromSource(compileParameter, sourceCodes);
	            if (results.Errors.HasErrors)
	            {
	                throw new ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
	            }
	        }
		}

	    public void Draw()
	    {
	        // Every instance forwards to the single static proxy object, so all instances share
	        // its state.
	        _DrawMethod.Invoke(_subassemblyProxy, null);
	    }

	    public void GetLogicalNames()
	    {
	        _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
	    }

	    public void GetOutputParameters()
	    {
	        _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
	    }

	    public void GetInputParameters()
	    {
	        _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
	    }
	}
}
