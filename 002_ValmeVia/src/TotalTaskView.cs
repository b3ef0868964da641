/*
 * Task panel type with no members of its own; its behaviour comes from BasePanel.
 */
using UnityEngine;
using KnifeCommonProto;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework;
using DG.Tweening;
using UnityEngine.UI;
using KnifeClientProto;
using Debugger;
using KnifeKeyProto;

public class TotalTaskView : BasePanel {

}
