// The page's client framework: Sys.Application runs the page's init functions once the
// document has loaded, gives each page (form) its object, and makes the controls and the
// page's action ($create, $createAction) the server's init script names.
var Sys = window.Sys || {};
Sys.UI = Sys.UI || {};

(function () {
    var inits = [], forms = {}, components = {}, loaded = false;

    window.$get = function (id) { return document.getElementById(id); };
    window.$find = function (id) { return components[id] || null; };
    window.$createDelegate = function (target, method) {
        return function () { return target[method].apply(target, arguments); };
    };

    // "A.B.C" to the object it names under window, or null.
    function resolve(name) {
        var value = window, parts = name.split('.');
        for (var i = 0; i < parts.length && value; i++) value = value[parts[i]];
        return typeof value === 'function' ? value : null;
    }

    // A page: its settings (set_x), event handlers (add_x) and validation nodes.
    function Form(id, isAsync) {
        this._id = id;
        this._isAsync = isAsync;
        this._handlers = {};
        this._validation = {};
        this._childs = [];
    }
    Sys.Form = Form;

    var settings = ['internalId', 'configId', 'configGUID', 'allowResize', 'fullWindow', 'minWidth', 'minHeight',
        'rootUrl', 'baseUrl', 'resourcePath', 'helpInfo', 'scriptPath', 'configData', 'params', 'closeButton', 'url'];
    settings.forEach(function (name) {
        Form.prototype['set_' + name] = function (value) { this['_' + name] = value; };
        Form.prototype['get_' + name] = function () { return this['_' + name]; };
    });
    ['active', 'deactive', 'close', 'change', 'loaded', 'resize'].forEach(function (name) {
        Form.prototype['add_' + name] = function (handler) { (this._handlers[name] = this._handlers[name] || []).push(handler); };
    });
    Form.prototype.raise = function (name, args) {
        var list = this._handlers[name] || [];
        for (var i = 0; i < list.length; i++) list[i](this, args);
    };
    Form.prototype.get_element = function () { return $get(this._id) || document.body; };
    Form.prototype.doInit = function (service) { this._service = service || null; };
    Form.prototype.get_service = function () { return this._service; };
    Form.prototype.setValidationNode = function (name, node) { this._validation[name] = node; };
    Form.prototype._addChilds = function (ids) { this._childs = this._childs.concat(ids); };
    Form.prototype.focusActiveControl = function (id) {
        var element = id ? ($get(id) || $get('$' + this._id + '$' + id)) : null;
        if (element && element.focus) element.focus();
    };

    // The page's action object, reachable by its id as the server's event scripts expect.
    function Action(id, form) { this._id = id; this._form = form; }
    Action.prototype.initialize = function () { };
    Action.prototype.get_form = function () { return this._form; };
    Sys.Action = Action;
    window.$createAction = function (typeName, id, form) {
        var type = resolve(typeName) || Action;
        var action = new type(id, form);
        window[id] = action;
        return action;
    };

    window.$create = function (typeName, id, properties, events) {
        var type = resolve(typeName) || Sys.UI.Control;
        var component = new type(id, properties || {}, events || {});
        components[id] = component;
        // "$page$name": the control is the page's form.name, as inline handlers (#{...}) use it.
        var m = /^\$([^$]+)\$(.+)$/.exec(id);
        if (m) {
            var form = Sys.Application.getForm(m[1]);
            component._form = form;
            if (!(m[2] in form)) form[m[2]] = component;
        }
        if (component.initialize) component.initialize();
        return component;
    };

    Sys.Application = {
        _settings: {},
        initialize: function (settings) { this._settings = settings || {}; },
        set_scriptPath: function (path) { this._scriptPath = path; },
        add_init: function (fn) { if (loaded) fn(); else inits.push(fn); },
        getForm: function (id, isAsync) { return forms[id] || (forms[id] = new Form(id, isAsync)); },
        get_forms: function () { return forms; }
    };

    function run() {
        if (loaded) return;
        loaded = true;
        for (var i = 0; i < inits.length; i++) inits[i]();
        for (var id in forms) forms[id].raise('loaded');
    }
    if (document.readyState === 'complete') setTimeout(run, 0);
    else window.addEventListener('load', run);
})();
