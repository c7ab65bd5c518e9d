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

// Client validators of the page's validation nodes, as the server renders them
// ($createValidator(NotNullValidator, {...})): validate(value, tag, data) gives the message, in the
// server validator's words, or null. form.validate(data) checks the page's data (by default what
// dataBind took) against the page's nodes and gives the messages.
window.$createValidator = function (type, properties) {
    var validator = new type();
    for (var name in properties) validator[name] = properties[name];
    return validator;
};
window.$validatorType = function (isValid, message, negatedMessage) {
    var type = function () { this.negated = false; };
    type.prototype.validate = function (value, tag, data) {
        if (isValid.call(this, value, data || {}) !== this.negated) return null;
        var text = this.negated ? negatedMessage : message;
        return '“' + tag + '”' + (typeof text === 'function' ? text.call(this) : text).replace('{1}', 'upperBound' in this ? this.upperBound : this.name);
    };
    return type;
};
window.NotNullValidator = $validatorType(function (value) { return value != null; }, '不能为空', '必须为空');
window.NotEmptyValidator = $validatorType(function (value) {
    return value != null && (typeof value !== 'string' && !Array.isArray(value) || value.length > 0);
}, '不能为空', '必须为空');
window.MaxLengthValidator = $validatorType(function (value) {
    var length = value == null ? 0 : String(value).length;
    return this.upperBoundType === 2 ? length < this.upperBound : length <= this.upperBound;
}, function () { return this.upperBoundType === 2 ? '的长度必须小于{1}' : '的长度不能超过{1}'; }, '的长度必须超过{1}');
window.EqualsToValidator = $validatorType(function (value, data) { return value == data[this.name]; }, '必须与“{1}”相同', '不能与“{1}”相同');

Sys.Form.prototype.validate = function (data) {
    var messages = [];
    function check(node, owner) {
        for (var tag in node) {
            if (tag === 'childNodes') continue;
            var value = tag ? (owner == null ? null : owner[tag]) : owner;
            node[tag].forEach(function (validator) {
                var message = validator.validate(value, tag, owner);
                if (message) messages.push(message);
            });
            (node.childNodes || []).forEach(function (child) { check(child, value); });
        }
    }
    [].concat(this._validation[''] || []).forEach(function (node) { check(node, data === undefined ? this._data : data); }, this);
    return messages;
};
