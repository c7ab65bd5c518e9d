// The list view and its data controls, and the actions bound to controls (Report).
(function () {
    var define = Sys.UI.define, Control = Sys.UI.Control;

    // An event sent as script text (a data control's create params) made a function.
    function toHandler(script) {
        return typeof script === 'string' ? new Function('return (' + script + ');')() : script;
    }
    function resolve(name) {
        var value = window, parts = name.split('.');
        for (var i = 0; i < parts.length && value; i++) value = value[parts[i]];
        return typeof value === 'function' ? value : null;
    }

    // ListView: one copy of its template per item of dataSource, each data control of the
    // template bound to the item's field of the control's name.
    define('ListView', Control, {
        initialize: function () {
            Control.prototype.initialize.call(this);
            if (!this._element) return;
            this._template = this._element.querySelector('.UI_ListItem');
            this.set_dataSource(this._properties.dataSource || []);
        },
        get_dataSource: function () { return this._items; },
        get_controls: function () { return this._controls; },
        set_dataSource: function (items) {
            var self = this, element = this._element, template = this._template;
            this._items = items || [];
            this._controls = [];
            Array.prototype.slice.call(element.querySelectorAll('.UI_ListItem.__item')).forEach(function (node) { node.parentNode.removeChild(node); });
            if (!template) return;
            this._items.forEach(function (item, index) {
                var node = template.cloneNode(true);
                node.removeAttribute('id');
                node.className += ' __item';
                node.style.display = '';
                var width = self._properties.itemWidth, height = self._properties.itemHeight, margin = self._properties.itemMargin;
                node.style.display = 'inline-block';
                node.style.verticalAlign = 'top';
                if (width !== 0) node.style.width = (width || 200) + 'px';
                if (height !== 0) node.style.minHeight = (height || 300) + 'px';
                if (margin >= 0) node.style.margin = '0 ' + margin + 'px';
                var controls = {};
                (self._properties.controlScripts || []).forEach(function (params) {
                    var type = resolve(params.type) || Sys.UI.DataControl;
                    var events = {};
                    for (var e in params.events) events[e] = toHandler(params.events[e]);
                    var control = new type(params.id, params.properties || {}, events);
                    control._form = self._form;
                    control._list = self;
                    control._element = node.querySelector('[_id="' + params.id + '"]');
                    control.bind(item, index);
                    controls[control.get_dataField()] = control;
                });
                self._controls.push(controls);
                node.addEventListener('click', function (args) {
                    if (self._current !== index) { self._current = index; self.raise('change', { item: item, index: index }); }
                    self.raise('itemClick', { item: item, index: index, target: args.target });
                });
                self.raise('itemRendering', { item: item, index: index, element: node });
                template.parentNode.appendChild(node);
            });
            this.raise('afterDataBind', { items: this._items });
        },
        get_currentItem: function () { return this._current == null ? null : this._items[this._current]; }
    });

    // A data control of a list item: its field is the name it was given on the page.
    var DataControl = define('DataControl', Control, {
        get_dataField: function () { return this._id.substring(this._id.lastIndexOf('$') + 1); },
        bind: function (item, index) {
            this._item = item;
            this._index = index;
            var self = this;
            if (this._element) for (var e in this._events) (function (e) {
                if (('on' + e) in self._element)
                    self._element.addEventListener(e, function (args) { self.raise(e, { item: item, index: index, event: args }); });
            })(e);
            this.render(item == null ? null : item[this.get_dataField()], index);
        },
        render: function (value) { if (this._element) this._element.textContent = value == null ? '' : value; },
        get_value: function () { return this._item ? this._item[this.get_dataField()] : null; },
        set_value: function (value) { if (this._item) this._item[this.get_dataField()] = value; this.render(value, this._index); }
    });
    define('DataText', DataControl, {
        render: function (value) {
            if (!this._element) return;
            this._element.textContent = value == null ? '' : value;
            var hint = this._properties.dataHintField;
            if (hint && this._item) this._element.title = this._item[hint] == null ? '' : this._item[hint];
        }
    });
    define('DataIndex', DataControl, { render: function (value, index) { if (this._element) this._element.textContent = index + 1; } });
    define('DataNumber', DataControl, {
        render: function (value) {
            if (this._element) this._element.textContent = value == null || value === '' ? '' : Number(value).toLocaleString();
        }
    });
    define('DataImage', DataControl, { render: function (value) { if (this._element && value) this._element.src = value; } });
    define('DataCheckBox', DataControl, {
        bind: function (item, index) {
            var self = this;
            if (this._element) this._element = this._element.querySelector('input') || this._element;
            DataControl.prototype.bind.call(this, item, index);
            if (this._element) this._element.addEventListener('change', function () { if (self._item) self._item[self.get_dataField()] = self._element.checked; });
        },
        render: function (value) { if (this._element) this._element.checked = !!value; }
    });
    var DataTextEdit = define('DataTextEdit', DataControl, {
        bind: function (item, index) {
            var self = this;
            DataControl.prototype.bind.call(this, item, index);
            if (this._element) this._element.addEventListener('change', function () { if (self._item) self._item[self.get_dataField()] = self.parse(self._element.value); });
        },
        parse: function (text) { return text; },
        render: function (value) { if (this._element) this._element.value = value == null ? '' : value; }
    });
    // A number within minValue..maxValue, rounded to decimalScale (0 for integers).
    define('DataNumberEdit', DataTextEdit, {
        parse: function (text) {
            var p = this._properties, n = parseFloat(text);
            if (isNaN(n)) n = 0;
            if (p.minValue != null) n = Math.max(n, p.minValue);
            if (p.maxValue != null) n = Math.min(n, p.maxValue);
            if (p.numberType === 2 && n < 0) n = 0;
            var scale = p.numberType === 1 || p.numberType === 2 ? 0 : (p.decimalScale || 0);
            n = Number(n.toFixed(scale));
            this._element.value = n;
            return n;
        }
    });

    // Actions: bound to the page control named controlId, they run on its event.
    var Action = define('Actions.ControlAction', Control, {
        initialize: function () {
            var self = this;
            // The control is made after its actions: bind once the page's init has run.
            setTimeout(function () {
                var control = Sys.UI.find(self._form, self._properties.controlId), element = control && control.get_element ? control.get_element() : null;
                self._control = control;
                if (element) element.addEventListener(self._properties.event || 'click', function () { self.execute(); });
            }, 0);
        },
        execute: function () {
            if (this._properties['if'] && !new Function('form', 'return (' + this._properties['if'] + ');')(this._form)) return;
            if (this.raise('beforeExecute') === false) return;
            this.doExecute();
            this.raise('afterExecute');
        },
        doExecute: function () { }
    });
    // Report: the master fields (their values, or getMasterData's) and the detail rows (the
    // grid's, or getDetailData's), handed to the report form (formUrl), which shows and prints them.
    var Report = define('Actions.ReportPlatform', Action, {
        getReportData: function () {
            var p = this._properties, master = {}, detail;
            (p.masterFields || []).forEach(function (f) { master[f.name] = f.value; });
            var fromEvent = this.raise('getMasterData', master);
            if (fromEvent) master = fromEvent;
            var grid = Sys.UI.find(this._form, p.gridId);
            detail = this.raise('getDetailData') || (grid && grid.get_dataSource ? grid.get_dataSource() : []) || [];
            return { reportName: p.reportName, masterFields: p.masterFields || [], master: master, detailFields: p.detailFields || [], detail: detail, print: !p.createReport };
        },
        doExecute: function () {
            try {
                var p = this._properties, w = p.formWidth, h = p.formHeight, url = p.formUrl + '?id=' + encodeURIComponent(p.id);
                var data = this._reportData = this.getReportData();
                if (p.showModal !== false && window.showModalDialog) window.showModalDialog(url, data, (w ? 'dialogWidth:' + w + 'px;' : '') + (h ? 'dialogHeight:' + h + 'px' : ''));
                else if (!window.open(url, '_blank', (w ? 'width=' + w + ',' : '') + (h ? 'height=' + h : ''))) throw new Error('打印窗口被阻止');
            } catch (e) {
                if (this.raise('error', e) === undefined && !this._events.error) throw e;
            }
        }
    });
    define('Actions.ReportPrintService', Report);
})();
