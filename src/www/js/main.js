// Browser pad: opens the server's WebSocket, draws the command buttons of the pad layout (IZUI)
// and sends "Collection#<command>" when a button is pressed.
var WEB_SOCKET_PORT = 17180; // ConfigModel.WebSocketPort
var ws;

// Text the server stores as Base64 of UTF-8 (titles, names, and every frame body).
function fromBase64(text) {
    if (!text) return '';
    var bin = atob(text);
    var bytes = new Uint8Array(bin.length);
    for (var i = 0; i < bin.length; i++) bytes[i] = bin.charCodeAt(i);
    return new TextDecoder('utf-8').decode(bytes);
}

function add(tag, parent, text) {
    var e = document.createElement(tag);
    if (text) e.textContent = text;
    parent.appendChild(e);
    return e;
}

function connect() {
    ws = new WebSocket('ws://' + location.hostname + ':' + WEB_SOCKET_PORT);
    ws.binaryType = 'arraybuffer';
    ws.onopen = function () { document.getElementById('state').textContent = '已连接'; };
    ws.onclose = function () {
        document.getElementById('state').textContent = '已断开';
        setTimeout(connect, 3000);
    };
    ws.onmessage = function (e) {
        if (e.data instanceof ArrayBuffer) readFrames(new Uint8Array(e.data));
    };
}

// Frame: 4 ASCII key, 4-byte big-endian body length, body = Base64 of the JSON.
function readFrames(data) {
    var ascii = new TextDecoder('utf-8');
    for (var pos = 0; pos + 8 <= data.length;) {
        var key = ascii.decode(data.subarray(pos, pos + 4));
        var len = ((data[pos + 4] << 24) | (data[pos + 5] << 16) | (data[pos + 6] << 8) | data[pos + 7]) >>> 0;
        var body = ascii.decode(data.subarray(pos + 8, pos + 8 + len));
        pos += 8 + len;
        handle(key, JSON.parse(fromBase64(body)));
    }
}

function handle(key, obj) {
    if (key === 'IZUI') drawUI(obj);
}

function drawUI(ui) {
    document.getElementById('title').textContent = fromBase64(ui.TitleCN) || 'ZalvaTec';
    var root = document.getElementById('sections');
    root.innerHTML = '';
    (ui.MainSectionList || []).forEach(function (main) {
        if (!main.Enable) return;
        var section = add('section', root);
        add('h2', section, fromBase64(main.TitleCN));
        (main.SubSectionList || []).forEach(function (sub) {
            if (!sub.Enable) return;
            var box = add('div', section);
            add('h3', box, fromBase64(sub.Title));
            (sub.ComponentList || []).forEach(function (c) {
                if (typeof c.Command !== 'string') return; // command buttons only
                if (c.NewLine) add('br', box);
                if (c.ShowTitle && c.Title) add('div', box, fromBase64(c.Title)).className = 'label';
                var button = add('button', box, fromBase64(c.Name));
                button.onclick = function () { ws.send('Collection#' + c.Command); };
            });
        });
    });
}

connect();
