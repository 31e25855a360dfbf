// Archive: live view's cell shows the chosen camera's archive frames instead of its snapshots.
// hiddenPosition holds the play position in milliseconds since 1970-01-01 in archive time,
// hiddenRate the archive milliseconds that pass in one: 0 when paused, below 0 backward.

var positionMovedAt = new Date().getTime();

// Replaces Default.js's function, which the refresh script calls for each picture: moves the
// position on by the time since the last call and asks for the frame there.
function getBackgroundImageUrl(i) {
    var now = new Date().getTime();
    var position = document.getElementById('hiddenPosition');
    position.value = Math.round(parseFloat(position.value) + (now - positionMovedAt) * parseFloat(document.getElementById('hiddenRate').value));
    positionMovedAt = now;

    var url = document.getElementById('hiddenField' + i).value;
    return url ? url + '&time=' + position.value : blankImageUrl;
}
