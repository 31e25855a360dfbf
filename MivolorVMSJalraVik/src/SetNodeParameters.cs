using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Задание параметров ноды.
    /// </summary>
    /// <param name="node">Нода.</param>
    /// <param name="obj">Объект связанный с нодой.</param>
    public delegate void SetNodeParameters(TreeNode node, IGroupedObject obj);
}
