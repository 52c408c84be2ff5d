// Stand-in for the third-party tree-menu script ftiens4.js, which no package serves: the calls
// menu.js makes (gFld, insFld, insDoc, gLnk, initializeDocument) build a tree of links whose
// pages open in the "basefrm" frame. A folder opens and closes with its [+] mark.
function gFld(description, link) {
  return { description: description, link: link, children: [] };
}

function gLnk(target, description, link) {
  return { description: description, link: link };
}

function insFld(parent, folder) {
  parent.children.push(folder);
  return folder;
}

function insDoc(parent, doc) {
  parent.children.push(doc);
  return doc;
}

function drawNode(node, open) {
  var html = '<a href="' + node.link + '" target="basefrm">' + node.description + '</a>';
  if (node.children) {
    var inner = '';
    for (var i = 0; i < node.children.length; i++) {
      inner += drawNode(node.children[i], STARTALLOPEN);
    }
    html = '<a href="#" onclick="var s = this.parentNode.lastChild.style; ' +
      's.display = (s.display == \'none\') ? \'\' : \'none\'; return false;">[+]</a> ' + html +
      '<div style="margin-left: 16px' + (open ? '' : '; display: none') + '">' + inner + '</div>';
  }
  return '<div>' + html + '</div>';
}

function initializeDocument() {
  document.write(drawNode(foldersTree, true));
}
