/*
 * Three serializable enum values, MSP, IRE and ATK, numbered 0 to 2 by declaration order.
 */
using System;

namespace MelroFen.EngineService.Model;

[Serializable]
public enum ASRType
{
	MSP,
	IRE,
	ATK
}
