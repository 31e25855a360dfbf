/*
 * Static helpers that build and inspect WinForms tree views of grouped objects. BuildTree turns
 * flat lists of groups and objects into a node hierarchy by each item's GroupID. FindNode,
 * FindExpandedNodes, ExpandNodes and GetAllNodes walk trees breadth-first through a work list.
 * GetState and SetState use these walks to save selection, scroll position and expanded nodes as
 * tag objects, then restore them on a rebuilt tree by ID. The remaining helpers handle
 * drag-and-drop lookup and keep check boxes in step with lists of IDs.
 */
namespace Mivolor.VMS.JalraVik
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Properties;

    static class TreeOperations
    {
        /// <summary>
        /// Создает необходимую структуру дерева
        /// </summary>
        /// <param name="groups">Коллекция групп объектов</param>
        /// <param name="objects">Коллекция объектов</param>
        /// <param name="setItemParameters">Метод установки дополнительных параметров для объектов</param>
        /// <param name="setGroupParameters">Метод установки дополнительных параметров для групп</param>
        /// <returns>Дерево объектов</returns>
        public static TreeNode BuildTree(IGroupedObject[] groups, IGroupedObject[] objects, SetNodeParameters setItemParameters, SetNodeParameters setGroupParameters)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }

            if (objects == null)
            {
                throw new ArgumentNullException("objects");
            }

            // Returns an unnamed holder node whose Nodes form the top level. Groups with a
            // resolved parent hang under it; all other groups, and every object without a known
            // group, sit directly in root.Nodes.
            var root = new TreeNode();
            var groupNodes = new List<TreeNode>();
            // The working queue of groups still to place; each group is removed as soon as its
            // node is created.
            var cachedGroups = new List<IGroupedObject>();

            foreach (var group in groups)
            {
                cachedGroups.Add(group);
            }

            // cnt caps the passes over the list at about 10000, so a parent chain that never
            // resolves throws instead of looping forever. iter wraps to 0 after the end of the list.
            for (int iter = 0, cnt = 10000; cachedGroups.Count > 0; )
            {
                // cnt is decremented only when iter has run past the end, so the limit counts full
                // passes over the queue, not single groups.
                if (iter >= cachedGroups.Count && cnt-- < 0)
                {
                    throw new InvalidOperationException(Resources.GroupSearchExceptionText);
                }

                TreeNode currentGroup = null;

                if (iter >= cachedGroups.Count)
                {
                    iter = 0;
                }

                // Groups without a parent go straight to the top level. After the removal the next
                // group moves into index iter, so iter is not advanced.
                if (cachedGroups[iter].GroupID == Guid.Empty)
                {
                    currentGroup = new TreeNode(cachedGroups[iter].Name);
                    currentGroup.Tag = cachedGroups[iter];
                    root.Nodes.Add(currentGroup);
                    groupNodes.Add(currentGroup);
                    if (setGroupParameters != null)
                    {
                        setGroupParameters(currentGroup, cachedGroups[iter]);
                    }
                    cachedGroups.Remove(cachedGroups[iter]);
                }
                else
                {
                    bool added = false;

                    // The parent already has a node. The group is nested under it and its node is
                    // recorded, so its own children can find it later.
                    for (int i = 0; i < groupNodes.Count; i++)
                    {
                        if (((IGroupedObject)groupNodes[i].Tag).ID == cachedGroups[iter].GroupID)
                        {
                            currentGroup = new TreeNode(cachedGroups[iter].Name);
                            currentGroup.Tag = cachedGroups[iter];
                            groupNodes[i].Nodes.Add(currentGroup);
                            groupNodes.Add(currentGroup);
                            if (setGroupParameters != null)
                            {
                                setGroupParameters(currentGroup, cachedGroups[iter]);
                            }
                            cachedGroups.Remove(cachedGroups[iter]);
                            added = true;
                            break;
                        }
                    }

                    // The parent is not placed yet. If the parent is still waiting in the queue,
                    // this group is skipped (iter++) and retried on a later pass. If the parent is
                    // nowhere in the queue, the group is placed at the top level.
                    if (!added && currentGroup == null)
                    {
                        for (int i = 0; i < cachedGroups.Count; i++)
                        {
                            if (cachedGroups[iter].GroupID == cachedGroups[i].ID)
                            {
                                // Two groups that name each other as parent: with A.GroupID = B
                                // and B.GroupID = A, processing A hits this break, so A goes to
                                // the top level. When B is reached, it finds A's node and nests
                                // under it.
                                if (cachedGroups[i].GroupID == cachedGroups[iter].ID)
                                {
                                    // Защита от зацикливания
                                    break;
                                }

                                added = true;
                                iter++;
                                break;
                            }
                        }

                        if (!added)
                        {
                            currentGroup = new TreeNode(cachedGroups[iter].Name);
                            currentGroup.Tag = cachedGroups[iter];
                            root.Nodes.Add(currentGroup);
                            groupNodes.Add(currentGroup);
                            if (setGroupParameters != null)
                            {
                                setGroupParameters(currentGroup, cachedGroups[iter]);
                            }
                            cachedGroups.Remove(cachedGroups[iter]);
                        }
                    }
                }
            }

            // Objects are placed after all groups, so any known group can receive them. An object
            // whose GroupID matches no group node goes to the top level, and setItemParameters
            // runs after the node is attached.
            foreach (var device in objects)
            {
                var collection = root.Nodes;

                if (device.GroupID != Guid.Empty)
                {
                    foreach (var node in groupNodes)
                    {
                        if (((IGroupedObject)node.Tag).ID == device.GroupID)
                        {
                            collection = node.Nodes;
                            break;
                        }
                    }
                }

                var tn = new TreeNode();
                tn.Text = device.Name;
                tn.Tag = device;
                collection.Add(tn);
                if (setItemParameters != null)
                {
                    setItemParameters(tn, device);
                }
            }

            return root;
        }

        /// <summary>
        /// Ищет узел с тегом конкретного объекта
        /// </summary>
        /// <param name="nodes">Коллекция в которой осуществляется поиск</param>
        /// <param name="obj">Объект, узел с которым должен быть найден</param>
        /// <returns>Найденный узел</returns>
        public static TreeNode FindNode(TreeNodeCollection nodes, IObject obj)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException();
            }

            // Breadth-first: the first node is taken off the work list and its children appended,
            // so shallower matches win over deeper ones. A null obj matches the first node with a
            // null Tag. Otherwise a node matches when its Tag is an IObject with the same ID.
            // After about 10000 nodes the search stops and returns null.
            List<TreeNode> buffer = TreeNodeCollectionToList(nodes);

            for (int cnt = 10000; buffer.Count > 0; cnt--)
            {
                if (cnt < 0)
                {
                    break;
                }

                var node = buffer[0];
                if (node.Tag == null && obj == null)
                {
                    return node;
                }

                if (node.Tag != null && obj != null)
                {
                    var tagObject = node.Tag as IObject;
                    if (tagObject != null && tagObject.ID == obj.ID)
                    {
                        return node;
                    }
                }

                foreach (TreeNode nd in node.Nodes)
                {
                    buffer.Add(nd);
                }

                buffer.Remove(node);
            }

            return null;
        }

        /// <summary>
        /// Ищет открытые узлы
        /// </summary>
        /// <param name="tree">Дерево, в котором проводится поиск</param>
        /// <returns>Список для восстановления открытых узлов</returns>
        public static List<object> FindExpandedNodes(TreeView tree)
        {
            if (tree == null)
            {
                throw new ArgumentNullException("tree");
            }

            // Collects the Tag of every expanded node in breadth-first order, null Tags included.
            // The walk follows Nodes rather than visibility, so it enters collapsed branches too.
            // Trees larger than about 10000 nodes are cut short.
            var expanded = new List<object>();
            var buffer = new List<TreeNode>();

            foreach (TreeNode node in tree.Nodes)
            {
                buffer.Add(node);
            }

            for (int cnt = 10000; buffer.Count > 0; cnt--)
            {
                if (cnt < 0)
                {
                    break;
                }

                var node = buffer[0];

                if (node.IsExpanded)
                {
                    expanded.Add(node.Tag);
                }

                foreach (TreeNode nd in node.Nodes)
                {
                    buffer.Add(nd);
                }

                buffer.Remove(node);
            }

            return expanded;
        }

        /// <summary>
        /// Открывает узлы согласно списку
        /// </summary>
        /// <param name="nodes">Коллекция, узлы которой необходимо изменить</param>
        /// <param name="toExpand">Список описания узлов к раскрытию</param>
        public static void ExpandNodes(TreeNodeCollection nodes, List<object> toExpand)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException("nodes");
            }

            if (toExpand == null)
            {
                throw new ArgumentNullException("toExpand");
            }

            List<TreeNode> buffer = TreeNodeCollectionToList(nodes);

            for (int cnt = 10000; buffer.Count > 0; cnt--)
            {
                if (cnt < 0)
                {
                    // Past the cap the method simply returns, leaving the remaining nodes as they
                    // are.
                    return;
                }

                var node = buffer[0];

                // Tags that both implement INamedObject are compared by ID, so objects from a
                // rebuilt tree still match; any other pair falls back to reference equality. The
                // first match expands the node and stops the inner loop.
                foreach (var exp in toExpand)
                {
                    var nodeObject = node.Tag as INamedObject;
                    var expandObject = exp as INamedObject;
                    if (nodeObject != null && expandObject != null)
                    {
                        if (nodeObject.ID == expandObject.ID)
                        {
                            node.Expand();
                            break;
                        }
                    }
                    else if (node.Tag == exp)
                    {
                        node.Expand();
                        break;
                    }
                }

                foreach (TreeNode nd in node.Nodes)
                {
                    buffer.Add(nd);
                }

                buffer.Remove(node);
            }
        }

        /// <summary>
        /// Преобразует коллекцию TreeNodeCollection в более обычную таблицу List
        /// </summary>
        /// <param name="nodes">Коллекция узлов к преобразованию</param>
        /// <returns>Список для обычной работы с него</returns>
        public static List<TreeNode> TreeNodeCollectionToList(TreeNodeCollection nodes)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException();
            }

            // Copies only the direct members of nodes, not their children; the walks above use it
            // as their starting work list.
            var toRet = new List<TreeNode>();

            foreach (TreeNode node in nodes)
            {
                toRet.Add(node);
            }

            return toRet;
        }

        /// <summary>
        /// Получить позицию дерева
        /// </summary>
        /// <param name="tree">Дерево</param>
        /// <returns>Позиция дерева</returns>
        public static TreeOperationsState GetState(TreeView tree)
        {
            if (tree == null)
            {
                throw new ArgumentNullException();
            }

            var state = new TreeOperationsState();

            // Tags that are not IObject are saved as null, and null Tags therefore match again on
            // restore.
            state.Selected = tree.SelectedNode == null ? null : tree.SelectedNode.Tag as IObject;
            state.Top = tree.TopNode == null ? null : tree.TopNode.Tag as IObject;

            state.Expanded = new List<object>();
            state.Expanded = TreeOperations.FindExpandedNodes(tree);

            // NextSelected keeps the visible neighbour below the selection, or the one above it
            // when the selection is last. SetState uses it as a fallback when the selected object
            // is gone after a rebuild.
            if (tree.SelectedNode != null)
            {
                if (tree.SelectedNode.NextVisibleNode != null)
                {
                    state.NextSelected = tree.SelectedNode.NextVisibleNode.Tag as IObject;
                }
                else if (tree.SelectedNode.PrevVisibleNode != null)
                {
                    state.NextSelected = tree.SelectedNode.PrevVisibleNode.Tag as IObject;
                }
            }

            return state;
        }

        /// <summary>
        /// Задать позицию дерева
        /// </summary>
        /// <param name="tree">Дерево</param>
        /// <param name="state">Позиция</param>
        public static void SetState(TreeView tree, TreeOperationsState state)
        {
            if (tree == null || state == null)
            {
                throw new ArgumentNullException();
            }

            // Expansion runs first, so parents of the saved nodes are opened before the selection
            // and TopNode are set.
            if (state.Expanded != null)
            {
                ExpandNodes(tree.Nodes, state.Expanded);
            }

            if (tree.Nodes.Count > 0)
            {
                // When Selected is null, FindNode returns the first node with a null Tag, or null.
                // A null result clears the selection unless NextSelected is found.
                tree.SelectedNode = TreeOperations.FindNode(tree.Nodes, state.Selected);
                if (tree.SelectedNode == null && state.NextSelected != null)
                {
                    tree.SelectedNode = TreeOperations.FindNode(tree.Nodes, state.NextSelected);
                }

                var top = TreeOperations.FindNode(tree.Nodes, state.Top);
                // TopNode is left unchanged when the saved top object is no longer in the tree.
                if (top != null)
                {
                    tree.TopNode = top;
                }
            }
        }

        /// <summary>
        /// Получить все элементы дерева
        /// </summary>
        /// <param name="nodes">Детевья с которых производится копирование</param>
        /// <returns>Список всех элементов дерева</returns>
        public static IEnumerable<TreeNode> GetAllNodes(TreeNodeCollection nodes)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException();
            }

            // Breadth-first with no size limit: roots A and B, where A has child a1, give A, B,
            // a1.
            var toRet = new List<TreeNode>();
            var buffer = TreeOperations.TreeNodeCollectionToList(nodes);

            while (buffer.Count > 0)
            {
                var node = buffer[0];
                toRet.Add(node);
                buffer.RemoveAt(0);

                foreach (TreeNode nd in node.Nodes)
                {
                    buffer.Add(nd);
                }
            }

            return toRet;
        }

        public static TreeNode GetDragReceiveNode(TreeView tree, DragEventArgs args)
        {
            if (tree == null || args == null)
            {
                throw new ArgumentNullException();
            }

            // Drag coordinates are in screen space. Converting them to client coordinates lets
            // GetNodeAt find the node under the cursor, or null over empty space.
            return tree.GetNodeAt(tree.PointToClient(new System.Drawing.Point(args.X, args.Y)));
        }

        public static T GetDraggedObject<T>(DragEventArgs args) where T : class
        {
            if (args == null)
            {
                throw new ArgumentNullException();
            }

            // Returns null when the drag data holds no object of type T, since T is a reference
            // type.
            if (args.Data.GetDataPresent(typeof(T)))
            {
                return (T)args.Data.GetData(typeof(T));
            }

            return default(T);
        }

        public static void CheckNodesByIDs(TreeNodeCollection nodes, List<Guid> ids)
        {
            if (nodes == null || ids == null)
            {
                throw new ArgumentNullException();
            }

            // Depth-first over the whole subtree. A node ends up checked exactly when its Tag is
            // an IGroupedObject whose ID is in ids; all other nodes are unchecked. Checked is
            // assigned only when it changes, so the tree's check events fire only for real
            // changes.
            foreach (TreeNode node in nodes)
            {
                var obj = node.Tag as IGroupedObject;

                var newCheck = obj != null && ids.IndexOf(obj.ID) != -1;

                if (newCheck != node.Checked)
                {
                    node.Checked = newCheck;
                }

                TreeOperations.CheckNodesByIDs(node.Nodes, ids);
            }
        }

        public static List<Guid> GetCheckedNodeIDs(TreeNodeCollection nodes, Type[] acceptedTypes)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException();
            }

            var list = new List<Guid>();

            // Pre-order and depth-first. A checked node adds its ID when its Tag is an
            // IGroupedObject whose runtime type is in acceptedTypes, or of any type when
            // acceptedTypes is null. Its subtree's IDs follow. Children are searched even under
            // unchecked parents, and an ID appears once for each checked node carrying it.
            foreach (TreeNode node in nodes)
            {
                var obj = node.Tag as IGroupedObject;

                if (node.Checked && obj != null)
                {
                    if (acceptedTypes == null || acceptedTypes.IndexOf(obj.GetType()) != -1)
                    {
                        list.Add(obj.ID);
                    }
                }

                list.AddRange(TreeOperations.GetCheckedNodeIDs(node.Nodes, acceptedTypes));
            }

            return list;
        }
    }

    /// <summary>
    /// Информация о состоянии дерева
    /// </summary>
    class TreeOperationsState
    {
        /// <summary>
        /// Starts empty and the setter rejects null, so Expanded is never null.
        /// </summary>
        private List<object> _expanded = new List<object>();

        /// <summary>
        /// Saved as tag objects; SetState finds them again by ID through FindNode, and a null value
        /// matches a node with a null Tag.
        /// </summary>
        public IObject Selected { get; set; }
        public IObject NextSelected { get; set; }
        public IObject Top { get; set; }

        public List<object> Expanded 
        {
            get 
            {
                return this._expanded;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                this._expanded = value; 
            }
        }
    }
}
