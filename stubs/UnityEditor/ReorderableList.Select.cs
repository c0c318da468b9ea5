// Stand-in for UnityEditorInternal.ReorderableList: selecting an element, optionally added to the selection
// (the stand-in keeps one selected index, so appending selects it as well).
namespace UnityEditorInternal
{
    public partial class ReorderableList
    {
        public void Select(int index, bool append) => Select(index);
    }
}
