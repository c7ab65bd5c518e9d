// Base of the client controls $create makes: the element the server rendered under the
// control's id, its properties (set_x / get_x) and event handlers; then the plain controls.
(function () {
    function Control(id, properties, events) {
        this._id = id;
        this._properties = properties;
        this._events = events;
    }
    Control.prototype.initialize = function () {
        this._element = $get(this._id);
        var self = this;
        // A property without its own getter/setter is read and written as it came.
        for (var name in this._properties) (function (name) {
            if (!self['get_' + name]) self['get_' + name] = function () { return self._properties[name]; };
            if (!self['set_' + name]) self['set_' + name] = function (value) { self._properties[name] = value; };
        })(name);
        // An event the element has (click, change, ...) is raised from it.
        for (var e in this._events) (function (e) {
            if (self._element && ('on' + e) in self._element)
                self._element.addEventListener(e, function (args) { self.raise(e, args); });
        })(e);
    };
    Control.prototype.get_id = function () { return this._id; };
    Control.prototype.get_element = function () { return this._element; };
    Control.prototype.get_form = function () { return this._form || null; };
    Control.prototype.get_value = function () {
        return this._element && 'value' in this._element ? this._element.value : this._properties.value;
    };
    Control.prototype.set_value = function (value) {
        if (this._element && 'value' in this._element) this._element.value = value == null ? '' : value;
        this._properties.value = value;
    };
    Control.prototype.get_text = function () {
        return this._element ? ('value' in this._element ? this._element.value : this._element.textContent) : this._properties.text;
    };
    Control.prototype.set_text = function (text) {
        if (this._element) { if ('value' in this._element) this._element.value = text; else this._element.textContent = text; }
        this._properties.text = text;
    };
    Control.prototype.get_visible = function () { return !this._element || this._element.style.display !== 'none'; };
    Control.prototype.set_visible = function (visible) { if (this._element) this._element.style.display = visible ? '' : 'none'; };
    Control.prototype.raise = function (name, args) {
        var handler = this._events[name];
        if (typeof handler === 'function') return handler(this, args);
    };
    Sys.UI.Control = Control;

    // A control type: its base, then its own members.
    Sys.UI.define = function (name, base, members) {
        var type = function (id, properties, events) { base.call(this, id, properties, events); };
        type.prototype = Object.create(base.prototype);
        type.prototype.constructor = type;
        for (var m in members || {}) type.prototype[m] = members[m];
        var ns = Sys.UI, parts = name.split('.');
        for (var i = 0; i < parts.length - 1; i++) ns = ns[parts[i]] = ns[parts[i]] || {};
        return ns[parts[parts.length - 1]] = type;
    };
    // A control id as the page gives it ("name") or as the client knows it ("$page$name").
    Sys.UI.find = function (form, id) {
        return id ? ($find(id) || (form && form[id]) || (form && $find('$' + form._id + '$' + id))) : null;
    };
    var define = Sys.UI.define;

    ['Button', 'TextEdit', 'PasswordEdit', 'NumberEdit', 'MemoEdit', 'DateEdit', 'DateTimeEdit', 'TimeEdit', 'SpinEdit',
        'ButtonEdit', 'SelectorEdit', 'HiddenField', 'Label', 'MediaPlayer'].forEach(function (name) { define(name, Control); });

    var CheckBox = define('CheckBox', Control, {
        get_checked: function () { return this._element ? this._element.checked : !!this._properties.checked; },
        set_checked: function (value) { if (this._element) this._element.checked = !!value; this._properties.checked = !!value; },
        get_value: function () { return this.get_checked(); }
    });
    define('RadioButton', CheckBox);

    // Drop-downs: the items ({value, text}) offered in a list under the input; the value is the
    // chosen item's value.
    var DropDownEdit = define('DropDownEdit', Control, {
        initialize: function () {
            Control.prototype.initialize.call(this);
            var items = this._properties.items || [], element = this._element;
            if (!element || !items.length) return;
            var list = document.createElement('datalist');
            list.id = this._id + '$list';
            items.forEach(function (item) { var o = document.createElement('option'); o.value = item.text; list.appendChild(o); });
            element.parentNode.insertBefore(list, element.nextSibling);
            element.setAttribute('list', list.id);
        },
        get_value: function () {
            var text = this.get_text(), items = this._properties.items || [];
            for (var i = 0; i < items.length; i++) if (items[i].text === text) return items[i].value;
            return text;
        },
        set_value: function (value) {
            var items = this._properties.items || [];
            for (var i = 0; i < items.length; i++) if (items[i].value == value) return this.set_text(items[i].text);
            this.set_text(value);
        }
    });
    define('ImageDropDownEdit', DropDownEdit);
    define('ColorDropDownEdit', DropDownEdit, {
        set_value: function (value) { this.set_text(value); if (this._element) this._element.style.backgroundColor = value; }
    });

    // Columns of a client grid: no element, only what a grid asks of them.
    var Column = define('Column', Control, {
        getText: function (value) { return value == null ? '' : String(value); }
    });
    var DropDownColumn = define('DropDownColumn', Column, {
        getText: function (value) {
            var items = this._properties.items || [], v = this._properties.dataValueField || 'value', t = this._properties.dataTextField || 'text';
            for (var i = 0; i < items.length; i++) if (items[i][v] == value) return items[i][t];
            return Column.prototype.getText.call(this, value);
        }
    });
    define('DropDownCheckColumn', DropDownColumn, {
        getText: function (values) {
            var self = this;
            return (values == null ? [] : String(values).split(',')).map(function (v) { return DropDownColumn.prototype.getText.call(self, v); }).join(',');
        }
    });
    define('ImageDropDownColumn', DropDownColumn);
    define('ColorDropDownColumn', DropDownColumn);
    define('SearchEditColumn', Column, {
        // Each call waits `interval` ms; only the last one raises search.
        search: function (text) {
            var self = this;
            clearTimeout(this._timer);
            this._timer = setTimeout(function () { self.raise('search', { text: text, grid: self._properties.targetGrid }); }, this._properties.interval || 0);
        }
    });

    define('ProgressBar', Control, {
        initialize: function () {
            Control.prototype.initialize.call(this);
            if (!this._element) return;
            this._bar = document.createElement('div');
            this._bar.className = 'ProgressBarValue';
            this._element.appendChild(this._bar);
            this.set_value(this._properties.value || 0);
        },
        get_value: function () { return this._properties.value || 0; },
        set_value: function (value) {
            var max = this._properties.maxValue || 100, percent = Math.max(0, Math.min(100, Math.round(value * 100 / max)));
            this._properties.value = value;
            this._bar.style.width = percent + '%';
            this._bar.textContent = this._properties.text != null ? this._properties.text : (this._properties.showValue === false ? '' : percent + '%');
        }
    });

    // Blocks: kept off the page until shown where they are wanted.
    var BlockEx = define('BlockEx', Control, {
        show: function (x, y) {
            var s = this._element.style;
            s.display = ''; s.visibility = 'visible';
            if (x != null) { s.position = 'absolute'; s.left = x + 'px'; s.top = y + 'px'; }
        },
        hide: function () { this._element.style.display = 'none'; }
    });
    define('PopupBlock', BlockEx);
    define('InnerBlock', BlockEx, {
        initialize: function () {
            BlockEx.prototype.initialize.call(this);
            if (this._element) { this._element.style.position = 'static'; this._element.style.left = ''; }
        }
    });
    define('HintBlock', BlockEx, {
        // Shown under the `for` control while the mouse is over it (after `wait` ms).
        initialize: function () {
            BlockEx.prototype.initialize.call(this);
            var self = this, target = Sys.UI.find(this._form, this._properties['for']);
            var element = target && target.get_element ? target.get_element() : $get(this._properties['for']);
            if (!element || !this._element) return;
            element.addEventListener('mouseover', function () {
                self._timer = setTimeout(function () {
                    var r = element.getBoundingClientRect();
                    self.show(r.left + window.pageXOffset, r.bottom + window.pageYOffset);
                }, parseInt(self._properties.wait, 10) || 0);
            });
            element.addEventListener('mouseout', function () { clearTimeout(self._timer); self.hide(); });
        }
    });

    // The chart's image, drawn again by the server on refresh.
    define('Chart', Control, {
        refresh: function () {
            if (this._element) this._element.src = this._element.src.replace(/&t=\d+$/, '') + '&t=' + new Date().getTime();
        }
    });
    // Pagers: the item count and page links; a new page's rows come from the page's controller
    // (GetPagerData) into the target control (set_dataSource), and pageIndexChanged tells of it.
    var Pager = define('Pager', Control, {
        initialize: function () {
            Control.prototype.initialize.call(this);
            this._pageIndex = 0;
            this.render();
        },
        get_pageIndex: function () { return this._pageIndex; },
        get_pageCount: function () {
            return Math.max(1, Math.ceil((this._properties.itemCount || 0) / (this._properties.pageSize || 10)));
        },
        set_pageIndex: function (index) {
            index = Math.max(0, Math.min(index, this.get_pageCount() - 1));
            if (index === this._pageIndex) return;
            this._pageIndex = index;
            this.render();
            var self = this, target = Sys.UI.find(this._form, this._properties.target), size = this._properties.pageSize || 10;
            var service = this._form && this._form.get_service ? this._form.get_service() : null;
            if (service && service.GetPagerData) {
                // The page's rows from the pager's source kept in the session (the controller's GetPagerData).
                service.GetPagerData(this._id, null, null, null, index * size, size, function (data) {
                    self._properties.itemCount = data.itemCount;
                    self.render();
                    if (target && target.set_dataSource) target.set_dataSource(data.itemList);
                    self.raise('pageIndexChanged', { pageIndex: index, itemList: data.itemList });
                }, function (error) { self.raise('error', error); });
                return;
            }
            if (target && target.set_pageIndex) target.set_pageIndex(index, this);
            this.raise('pageIndexChanged', { pageIndex: index });
        },
        render: function () {
            var element = this._element, self = this;
            if (!element) return;
            element.innerHTML = '';
            if (this._properties.showItemCount !== false)
                element.appendChild(document.createTextNode('共 ' + (this._properties.itemCount || 0) + ' 条 '));
            [['上一页', -1], [(this._pageIndex + 1) + '/' + this.get_pageCount(), 0], ['下一页', 1]].forEach(function (link) {
                var a = document.createElement(link[1] ? 'a' : 'span');
                a.textContent = link[0];
                if (link[1]) { a.href = 'javascript:;'; a.onclick = function () { self.set_pageIndex(self._pageIndex + link[1]); }; }
                element.appendChild(a);
                element.appendChild(document.createTextNode(' '));
            });
        }
    });
    define('ListPager', Pager);
})();
