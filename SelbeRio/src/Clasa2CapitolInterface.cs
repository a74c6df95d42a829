/*
 * Empty subclass of CapitolInterface_Clasa2, which the alias names CapitolInterface.
 */
using SelbeRio.Interface.CapitolInterface;
using UnityEngine;
using CapitolInterface = Interface.CapitolInterface_Clasa2;

public class Clasa2CapitolInterface : CapitolInterface {
}
