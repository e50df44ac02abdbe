// The tree of a message's recipients: checking a node checks the nodes below it; submitting
// hands the checked recipients (JSON) and their names to the fields of the opener.
function rtNodeChecked(box) {
    var boxes = box.parentNode.getElementsByTagName('input');
    for (var i = 0; i < boxes.length; i++) {
        if (boxes[i].type === 'checkbox') {
            boxes[i].checked = box.checked;
        }
    }
}

function onClientTreeLoad(tree) {
    var boxes = tree.getElementsByTagName('input');
    for (var i = 0; i < boxes.length; i++) {
        if (boxes[i].type === 'checkbox') {
            boxes[i].onclick = function () { rtNodeChecked(this); };
        }
    }
}

// Valid unless the top node (all recipients) is checked.
function validateAllNodesChecked(source, args) {
    var tree = document.getElementById(recipientTreeClientId);
    var boxes = tree ? tree.getElementsByTagName('input') : [];
    args.IsValid = !(boxes.length > 0 && boxes[0].checked);
}

function closeTreeWindow(json, parentWindowName, hiddenName, textBoxName) {
    var doc = parentWindowName ? window.parent.frames[parentWindowName].document : window.parent.document;
    var list = JSON.parse(json).List || [];
    var names = [];
    for (var i = 0; i < list.length; i++) {
        names.push(list[i].name);
    }
    doc.getElementById(hiddenName).value = json;
    doc.getElementById(textBoxName).value = names.join(',');
    CloseRadWindow();
}

(function () {
    var init = function () {
        var trees = document.querySelectorAll('[data-onclientload="onClientTreeLoad"]');
        for (var i = 0; i < trees.length; i++) {
            onClientTreeLoad(trees[i]);
        }
    };
    if (document.readyState !== 'loading') {
        init();
    } else {
        document.addEventListener('DOMContentLoaded', init);
    }
})();
