/*
 * Numbers the five engine kinds that IEngineServiceManager.Ready and IsReady take.
 */
namespace MelroFen.EngineService.Interface
{
    /// <summary>
    /// 引擎的枚举
    /// </summary>
    public enum EngineType
    {
        TTS=0,
        Eval=1,
        EmbdEval=2,
        ASR=3,
        ISE=4
    }
}
