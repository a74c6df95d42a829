using SelbeRio.Interface.CapitolInterface;
using UnityEngine;

/// <summary>
/// Adds nothing to CapitolInterface.
/// </summary>
public class Clasa2CapitolInterface : CapitolInterface {
}
