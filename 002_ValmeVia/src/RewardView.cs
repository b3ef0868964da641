/*
 * Panel type that adds no members to BasePanel.
 */
using ValmeVia.Framework.PropertySet;

public class RewardView : BasePanel {
}
