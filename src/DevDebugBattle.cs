/*
 * Declares a behaviour class with no members.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class DevDebugBattle : MonoBehaviour
{
}
