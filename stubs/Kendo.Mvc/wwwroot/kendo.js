/* Stand-in for Kendo UI's jQuery widgets (not available here): the widgets, methods and events the
   LandeRix pages use, over plain HTML elements written by the Kendo.Mvc stand-in builders. */
(function ($) {
    var kendo = window.kendo = { ui: {} };
    kendo.syncReady = function (fn) { $(fn); };

    function init(widget, element, options) {
        widget.element = $(element);
        widget.options = options || {};
        widget.trigger = function (name, e) {
            var h = widget.options[name];
            var args = $.extend({ sender: widget }, e || {});
            if (typeof h === "function") h.call(widget, args);
            return args.isDefaultPrevented === true;
        };
    }

    function plugin(name, Ctor) {
        $.fn[name] = function (options) {
            return this.each(function () {
                if (!$(this).data(name)) $(this).data(name, new Ctor(this, options || {}));
            });
        };
    }

    function DataSource(options, changed) {
        var items = (options.data || []).slice();
        var read = options.transport && options.transport.read;
        this.data = function (list) {
            if (!arguments.length) return items;
            items = (list || []).slice();
            changed(false);
        };
        this.total = function () { return items.length; };
        this.add = function (item) { items.push(item); changed(false); return item; };
        this.get = function (id) { return items.filter(function (it) { return it.id == id; })[0]; };
        this.read = function () {
            if (!read) { changed(true); return $.Deferred().resolve().promise(); }
            var data = typeof read.data === "function" ? read.data() : read.data;
            return $.ajax({ url: read.url, data: data, dataType: "json" })
                .done(function (res) { items = res || []; changed(true); });
        };
    }

    function DropDownList(element, o) {
        init(this, element, o);
        var self = this, $el = this.element;
        var tf = o.dataTextField || "text", vf = o.dataValueField || "value";
        var current = o.value != null ? String(o.value) : "";
        function render() {
            $el.empty();
            if (o.optionLabel) $("<option>").val("").text(o.optionLabel).appendTo($el);
            self.dataSource.data().forEach(function (it) {
                $("<option>").val(it[vf] == null ? "" : it[vf]).text(it[tf]).appendTo($el);
            });
            // Without an option label the first item is chosen, as a select shows it.
            var items = self.dataSource.data();
            if (!o.optionLabel && items.length && $el.val() == null) current = String(items[0][vf]);
            $el.val(current);
        }
        this.dataSource = new DataSource(o.dataSource || {}, function (bound) {
            render();
            if (bound) self.trigger("dataBound");
        });
        this.value = function (v) {
            if (!arguments.length) return current;
            current = v == null ? "" : String(v);
            $el.val(current);
        };
        this.dataItem = function () {
            return self.dataSource.data().filter(function (it) { return String(it[vf]) === current; })[0] || null;
        };
        this.enable = function (on) { $el.prop("disabled", on === false); };
        $el.on("change", function () { current = $el.val() || ""; self.trigger("change"); });
        render();
        if (o.autoBind !== false && (o.dataSource || {}).transport) this.dataSource.read();
    }

    function NumericTextBox(element, o) {
        init(this, element, o);
        var self = this, $el = this.element;
        $el.attr("step", o.step || (o.decimals ? Math.pow(10, -o.decimals) : 1));
        this.min = function (v) { if (arguments.length) { o.min = v; $el.attr("min", v); } return o.min; };
        this.max = function (v) { if (arguments.length) { o.max = v; $el.attr("max", v); } return o.max; };
        this.value = function (v) {
            if (!arguments.length) { var s = $el.val(); return s === "" ? null : parseFloat(s); }
            $el.val(v == null || v === "" ? "" : v);
        };
        if (o.min != null) this.min(o.min);
        if (o.max != null) this.max(o.max);
        this.value(o.value);
        $el.on("change", function () { self.trigger("change"); });
        $el.on("input", function () { self.trigger("spin"); });
    }

    function Button(element, o) {
        init(this, element, o);
        var $el = this.element;
        this.enable = function (on) { $el.prop("disabled", on === false); };
    }

    function Window(element, o) {
        init(this, element, o);
        var self = this, $el = this.element;
        var $wrap = $("<div class='k-window'>").css({ width: o.width || "", height: o.height || "" }).hide();
        var $bar = $("<div class='k-window-titlebar'>").append($("<span class='k-window-title'>").text(o.title || ""));
        $("<button type='button' class='k-window-action'>&times;</button>").on("click", function () { self.close(); }).appendTo($bar);
        var $overlay = o.modal ? $("<div class='k-overlay'>").hide() : null;
        $wrap.insertBefore($el).append($bar).append($el.show());
        if ($overlay) $overlay.insertBefore($wrap);
        this.open = function () {
            if ($overlay) $overlay.show();
            $wrap.show();
            self.trigger("open");
            return self;
        };
        this.close = function () {
            $wrap.hide();
            if ($overlay) $overlay.hide();
            self.trigger("close");
            return self;
        };
        this.center = function () {
            var shown = $wrap.is(":visible");
            $wrap.css("visibility", "hidden").show();
            $wrap.css({
                left: Math.max(0, (window.innerWidth - $wrap.outerWidth()) / 2),
                top: Math.max(0, (window.innerHeight - $wrap.outerHeight()) / 2)
            });
            if (!shown) $wrap.hide();
            $wrap.css("visibility", "");
            return self;
        };
        this.content = function (html) { $el.html(html); return self; };
        if (o.visible !== false) this.open();
    }

    function Slider(element, o) {
        init(this, element, o);
        var self = this, $el = this.element;
        $el.attr({ min: o.min != null ? o.min : 0, max: o.max != null ? o.max : 10, step: o.smallStep || o.step || 1 });
        this.value = function (v) {
            if (!arguments.length) return parseFloat($el.val());
            $el.val(v);
        };
        this.value(o.value != null ? o.value : 0);
        $el.on("change", function () { self.trigger("change", { value: self.value() }); });
        $el.on("input", function () { self.trigger("slide", { value: self.value() }); });
    }

    function Switch(element, o) {
        init(this, element, o);
        var self = this, $el = this.element;
        this.check = function (v) {
            if (!arguments.length) return $el.prop("checked");
            $el.prop("checked", !!v);
        };
        $el.on("change", function () { self.trigger("change", { checked: self.check() }); });
    }

    function ButtonGroup(element, o) {
        init(this, element, o);
        var self = this, $el = this.element;
        this.current = function () { return $el.children(".k-selected"); };
        this.select = function (i) { $el.children().removeClass("k-selected").eq(i).addClass("k-selected"); };
        $el.on("click", "button", function () {
            var i = $(this).index();
            self.select(i);
            self.trigger("select", { indices: [i] });
        });
    }

    function Menu(element, o) {
        init(this, element, o);
        var self = this, $el = this.element;
        $el.on("click", "li.k-item", function (e) {
            e.stopPropagation();
            var $li = $(this);
            if ($li.children("ul").length) {
                $li.siblings().removeClass("k-state-open");
                $li.toggleClass("k-state-open");
            } else {
                $el.find("li").removeClass("k-state-open");
                self.trigger("select", { item: this });
            }
        });
        $(document).on("click", function () { $el.find("li").removeClass("k-state-open"); });
    }

    plugin("kendoDropDownList", DropDownList);
    plugin("kendoNumericTextBox", NumericTextBox);
    plugin("kendoButton", Button);
    plugin("kendoWindow", Window);
    plugin("kendoSlider", Slider);
    plugin("kendoSwitch", Switch);
    plugin("kendoButtonGroup", ButtonGroup);
    plugin("kendoMenu", Menu);

    function dialog(message, withCancel) {
        var result = $.Deferred();
        var $overlay = $("<div class='k-overlay'>").appendTo(document.body);
        var $box = $("<div class='k-window k-dialog'>").appendTo(document.body);
        $("<div class='k-dialog-content'>").html(message).appendTo($box);
        var $buttons = $("<div class='k-dialog-buttons'>").appendTo($box);
        function done(ok) { $box.remove(); $overlay.remove(); if (ok) result.resolve(); else result.reject(); }
        $("<button type='button' class='k-button k-button-primary'>OK</button>").on("click", function () { done(true); }).appendTo($buttons);
        if (withCancel) $("<button type='button' class='k-button'>Cancel</button>").on("click", function () { done(false); }).appendTo($buttons);
        $box.css({ left: (window.innerWidth - $box.outerWidth()) / 2, top: (window.innerHeight - $box.outerHeight()) / 3 });
        return result.promise();
    }
    kendo.alert = function (message) { return dialog(message, false); };
    kendo.confirm = function (message) { return dialog(message, true); };

    kendo.ui.progress = function (container, show) {
        var $c = $(container);
        $c.children(".k-loading-mask").remove();
        if (show) $("<div class='k-loading-mask'>Working...</div>").appendTo($c.css("position", "relative"));
    };
})(jQuery);
