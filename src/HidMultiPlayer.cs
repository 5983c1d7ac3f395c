/*
 * Declares an empty MonoBehaviour component with no fields, methods or behavior.
 */
using UnityEngine;

public class HidMultiPlayer : MonoBehaviour
{
}
