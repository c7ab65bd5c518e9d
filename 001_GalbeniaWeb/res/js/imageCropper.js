// ImageCropper: the image (imgUrl) in its box with a crop frame the user drags (and resizes
// from its corner when `resize`); outside the frame is shaded with bgColor at `opacity`. The
// arrow keys move the frame by `step`; `scale` keeps width/height at `ratio`.
Sys.UI.define('ImageCropper', Sys.UI.Control, {
    initialize: function () {
        Sys.UI.Control.prototype.initialize.call(this);
        var p = this._properties, box = this._element, self = this;
        if (!box) return;
        p.step = p.step || 5; p.dragMinWidth = p.dragMinWidth || 80; p.dragMinHeight = p.dragMinHeight || 80;
        box.style.position = 'relative';
        box.style.overflow = 'hidden';
        box.tabIndex = 0;
        if (p.width) box.style.width = p.width + 'px';
        if (p.height) box.style.height = p.height + 'px';
        var img = this._img = document.createElement('img');
        img.style.display = 'block';
        if (p.imgUrl) img.src = p.imgUrl;
        box.appendChild(img);
        var frame = this._frame = document.createElement('div');
        frame.style.cssText = 'position:absolute;cursor:move;outline:1px dashed #fff';
        box.appendChild(frame);
        var shade = (p.opacity == null ? 50 : p.opacity) / 100;
        var hex = (p.bgColor || '#000').replace('#', ''), rgb = [];
        if (hex.length === 3) hex = hex.replace(/./g, '$&$&');
        for (var i = 0; i < 3; i++) rgb.push(parseInt(hex.substr(i * 2, 2), 16) || 0);
        frame.style.boxShadow = '0 0 0 9999px rgba(' + rgb.join(',') + ',' + shade + ')';
        var handle = document.createElement('div');
        handle.style.cssText = 'position:absolute;right:-4px;bottom:-4px;width:8px;height:8px;background:#fff;cursor:se-resize';
        if (p.resize !== false) frame.appendChild(handle);
        this.set_cropInfo({ x: 0, y: 0, width: p.dragMinWidth, height: p.dragMinHeight });
        var drag = null;
        frame.addEventListener('mousedown', function (e) {
            drag = { x: e.clientX, y: e.clientY, info: self.get_cropInfo(), resize: e.target === handle };
            e.preventDefault();
        });
        document.addEventListener('mousemove', function (e) {
            if (!drag) return;
            var dx = e.clientX - drag.x, dy = e.clientY - drag.y, i = drag.info;
            if (drag.resize) self.set_cropInfo({ x: i.x, y: i.y, width: i.width + dx, height: i.height + dy });
            else self.set_cropInfo({ x: i.x + dx, y: i.y + dy, width: i.width, height: i.height });
        });
        document.addEventListener('mouseup', function () { drag = null; });
        box.addEventListener('keydown', function (e) {
            var d = { 37: [-1, 0], 38: [0, -1], 39: [1, 0], 40: [0, 1] }[e.keyCode], i = self.get_cropInfo();
            if (d) { self.set_cropInfo({ x: i.x + d[0] * p.step, y: i.y + d[1] * p.step, width: i.width, height: i.height }); e.preventDefault(); }
        });
    },
    get_cropInfo: function () { return { x: this._x, y: this._y, width: this._w, height: this._h }; },
    set_cropInfo: function (info) {
        var p = this._properties, box = this._element;
        var w = Math.max(p.dragMin !== false ? p.dragMinWidth : 1, info.width), h = Math.max(p.dragMin !== false ? p.dragMinHeight : 1, info.height);
        if (p.scale) h = Math.round(w / (p.ratio || 1));
        var bw = box.clientWidth || w, bh = box.clientHeight || h;
        this._w = Math.min(w, bw); this._h = Math.min(h, bh);
        this._x = Math.max(0, Math.min(info.x, bw - this._w)); this._y = Math.max(0, Math.min(info.y, bh - this._h));
        var s = this._frame.style;
        s.left = this._x + 'px'; s.top = this._y + 'px'; s.width = this._w + 'px'; s.height = this._h + 'px';
    }
});
