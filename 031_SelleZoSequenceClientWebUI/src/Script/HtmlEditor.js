// The message editor: hides the edit modes bar when the page says so (showBottomZone).
function EditorLoad(editor) {
    var element = editor && editor.get_element ? editor.get_element() : editor;
    if (element && typeof showBottomZone !== 'undefined' && !showBottomZone) {
        var modes = element.querySelector('.reEditorModes');
        if (modes) {
            modes.style.display = 'none';
        }
    }
}
