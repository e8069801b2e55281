// The observable dictionary the forms' view models keep custom field values in (npm serves no such
// package): get(key) is the key's observable (made on first use), set(key, value) fills it.
ko.observableDictionary = function () {
    var items = {};
    return {
        get: function (key) { return items[key] || (items[key] = ko.observable()); },
        set: function (key, value) { this.get(key)(value); }
    };
};
