/*
 * Sign-in panel type whose behaviour comes wholly from BasePanel.
 */
using UnityEngine;
using UnityEngine.UI;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using DG;
using DG.Tweening;

public class SignInView : BasePanel {

}
