/*
 * Exposes an array of frame pivot transforms, a serialized public field, for other code to read.
 */
using UnityEngine;

namespace IroncladWar
{
  public class IroncladWar_InstructionCard : MonoBehaviour
  {
    public Transform[] FramePivots;
  }
}
