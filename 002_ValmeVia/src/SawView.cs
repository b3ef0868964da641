/*
 * Panel type deriving from BasePanel that adds no members.
 */
using UnityEngine;

public class SawView : BasePanel
{
}
