/*
 * Empty BasePanel subclass that PanelMenuCtrl fetches as its view.
 */
using UnityEngine;
using UnityEngine.UI;
public class PanelMenuView : BasePanel
{
}
