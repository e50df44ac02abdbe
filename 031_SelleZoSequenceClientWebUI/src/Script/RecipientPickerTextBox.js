// The recipient text box: when its picker window closes with recipients ({ recipients: [...] }),
// they go into the hidden field (JSON) and their names into the text box the window names.
function OnClientClose(sender, args) {
    var result = args && args.get_argument ? args.get_argument() : null;
    if (!result || !result.recipients) {
        return;
    }
    var element = sender.get_element ? sender.get_element() : sender;
    var names = [];
    for (var i = 0; i < result.recipients.length; i++) {
        names.push(result.recipients[i].name);
    }
    document.getElementById(element.getAttribute('recipientHidden')).value = JSON.stringify({ List: result.recipients });
    document.getElementById(element.getAttribute('selectionCtl')).value = names.join(',');
}
