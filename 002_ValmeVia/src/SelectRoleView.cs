/*
 * Declares a BasePanel subtype with no members of its own.
 */
using UnityEngine;

public class SelectRoleView : BasePanel
{
}
