// Base of the client controls $create makes: the element the server rendered under the
// control's id, its properties (set_x / get_x) and event handlers.
(function () {
    function Control(id, properties, events) {
        this._id = id;
        this._properties = properties;
        this._events = events;
    }
    Control.prototype.initialize = function () { this._element = $get(this._id); };
    Control.prototype.get_id = function () { return this._id; };
    Control.prototype.get_element = function () { return this._element; };
    Control.prototype.get = function (name) { return this._properties[name]; };
    Control.prototype.set = function (name, value) { this._properties[name] = value; };
    Control.prototype.raise = function (name, args) {
        var handler = this._events[name];
        if (typeof handler === 'function') handler(this, args);
    };
    Sys.UI.Control = Control;
})();
