// Data binding of a page: form.dataBind takes the page's DataSource (JSON) and puts each value
// into the element of the same name or id inside the page.
Sys.Form.prototype.dataBind = function (json) {
    var data = typeof json === 'string' ? JSON.parse(json) : json;
    var root = this.get_element();
    this._data = data;
    for (var name in data) {
        var element = root.querySelector('[name="' + name + '"]') || $get(name);
        if (!element) continue;
        var value = data[name] == null ? '' : data[name];
        if ('value' in element && element.tagName !== 'LI') element.value = value;
        else element.textContent = value;
    }
};
Sys.Form.prototype.get_data = function () { return this._data; };
