// Live view: the functions that the cells built by Default.aspx.cs and its polling script call.

var blankImageUrl = '/Images/Blank.png';

// The snapshot address of cell i, made unique so that the browser asks the server again.
function getBackgroundImageUrl(i) {
    var url = document.getElementById('hiddenField' + i).value;
    if (!url) {
        return blankImageUrl;
    }
    return url + '&t=' + new Date().getTime();
}

function isImageOk(img) {
    return img.complete && img.naturalWidth > 0;
}

// The camera list of a cell shows and hides with a click on its caption.
function cameraName_click(n) {
    var div = document.getElementById('divCameras' + n);
    div.style.display = div.style.display == 'none' ? 'block' : 'none';
}

// Clears the cell: its list goes back to "no camera" and posts back.
function cancelSelection_click(n) {
    var list = document.getElementById('listCameras' + n);
    list.selectedIndex = 0;
    list.onchange();
}

function fullScreen_click(n) {
    var img = document.getElementById('imageVideo' + n);
    if (document.fullscreenElement) {
        document.exitFullscreen();
    }
    else if (img.requestFullscreen) {
        img.requestFullscreen();
    }
}

// Fits each cell's picture into its share of the window.
function resizeCells() {
    var table = document.getElementById('tableMain');
    var width = window.innerWidth - 20;
    var height = window.innerHeight - table.getBoundingClientRect().top - 20;
    var count = parseInt(document.getElementById('hiddenCellCount').value, 10);
    for (var i = 1; i <= count; i++) {
        var img = document.getElementById('imageVideo' + i);
        img.style.width = Math.max(16, Math.floor(width * document.getElementById('hiddenCellWidth' + i).value / 100) - 12) + 'px';
        img.style.height = Math.max(16, Math.floor(height * document.getElementById('hiddenCellHeight' + i).value / 100) - 40) + 'px';
    }
}

window.addEventListener('resize', function () { resizeCells(); });
