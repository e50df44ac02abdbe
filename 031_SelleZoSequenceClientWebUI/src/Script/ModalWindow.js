// Dialog windows: the window object of the dialog this page is shown in, and closing it with a
// result for the opener.
function GetRadWindow() {
    if (window.radWindow) {
        return window.radWindow;
    }
    if (window.frameElement && window.frameElement.radWindow) {
        return window.frameElement.radWindow;
    }
    return null;
}

function CloseRadWindow(arg) {
    var oWindow = GetRadWindow();
    if (oWindow) {
        oWindow.close(arg);
    } else {
        window.close();
    }
}
