/*
 * Empty base type that lets FepPanel.Add accept labels, text boxes and buttons.
 */
using bririlin.common.cfg;

namespace bririlin.unity.panel {
public class Component {

}
}
