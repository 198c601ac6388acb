/*
 * Two evaluation engine choices: MSP is 0 and AIET is 1, by declaration order.
 */
namespace MelroFen.EngineService.Model;

public enum EnEvalType
{
    //讯飞评测引擎
    MSP,
    //启英的嵌入式评测引擎
    AIET
}
