/*
 * Lazily gets an engine service manager through MEF composition from MelroFen*.dll assemblies in
 * the engine bin directory, then connects it and readies its engines. GetEngine composes on first
 * use. Initial swallows errors and writes them to the console, so callers may get null.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;


using MelroFen.EngineService.Interface;

namespace EngineServiceClient
{
  public class EngineSvcClient
  {
    /// <summary>
    /// Built on the first read of Instance; the public constructor still allows separate instances,
    /// each with its own manager.
    /// </summary>
    private static EngineSvcClient instance;
    [Import]
    private IEngineServiceManager enginMgr = null;


      

    public static EngineSvcClient Instance
    {
      get { return instance ?? (instance = new EngineSvcClient()); }
    }

    public EngineSvcClient()
    {

    }

    public IEngineServiceManager GetEngine()
    {
      if (this.enginMgr == null)
      {
        this.Initial();
      }

      return this.enginMgr;
    }

    public void Initial()
    {
        try
        {
            // Recomposes when no manager exists or the embedded evaluation engine is not ready, so
            // a later call can retry a partial start.
            if (enginMgr == null || !enginMgr.IsReady(EngineType.EmbdEval))
            {
                string enginePlgPath = Model.DirectoryStructure.EngineBinPath;
                var catalog = new AggregateCatalog(new DirectoryCatalog(enginePlgPath, "MelroFen*.dll"));
                var container = new CompositionContainer(catalog);
                // Fills the private [Import] field. If the MelroFen*.dll files hold no matching
                // export, or more than one, this throws and enginMgr stays null.
                container.ComposeParts(this);
                enginMgr.EngineServiceBinPath = enginePlgPath;   //指定Engine Bin 執行路徑
   
                enginMgr.ConnectService(true);
                enginMgr.Ready(EngineType.Eval);
                enginMgr.Ready(EngineType.EmbdEval);
                
                enginMgr.Ready(EngineType.TTS);

            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("EngineSrvInitial Error[{0}]", ex.Message);
        }
    }
  }
}
