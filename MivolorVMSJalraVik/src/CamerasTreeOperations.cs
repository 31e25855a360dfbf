using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik
{
    internal static class CamerasTreeOperations
    {
        /// <summary>
        /// Opens each camera group that has no direct camera children and descends into it, so the
        /// tree unfolds down to the first level holding cameras.
        /// </summary>
        public static void ExpandIfHasNoCameraChilds(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                // Только для групп камер
                var cameraGroup = node.Tag as CameraGroup;
                // Nodes that are not groups are neither expanded nor searched.
                if (cameraGroup != null)
                {
                    // Узнать, есть ли подчиненные узлы с камерами                        
                    bool hasCameras = false;
                    foreach (TreeNode childNode in node.Nodes)
                        if (childNode.Tag is Camera)
                        {
                            // Есть подчиненные узлы-камеры
                            hasCameras = true;
                            break;
                        }

                    // A group with cameras stays as it is, and its subgroups are not visited.
                    if (hasCameras == false)
                    {
                        // Нет подчиненных узлов-камер - развернуть ветку
                        node.Expand();

                        // И продолжить поиск от этого дочернего узла
                        ExpandIfHasNoCameraChilds(node.Nodes);
                    }
                }
            }
        }
    }
}
