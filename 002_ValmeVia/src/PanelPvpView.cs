/*
 * Panel view type that adds nothing to what BasePanel provides.
 */
using UnityEngine;

public class PanelPvpView : BasePanel {
}
