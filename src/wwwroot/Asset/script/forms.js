/* Forms: formHandler (fields bound by data-prop), validation and errors, forms loaded from the
   server (app.dynamicForm, registerForm/resolveForm) and overlays. */
(function ($) {
    "use strict";

    var app = window.app, registry = {};

    function FormHandler($form) {
        this.$form = $form;
        this.options = {};
    }

    FormHandler.prototype = {
        // The fields of this form, not those of a form loaded inside it.
        fields: function () {
            var form = this.$form[0];
            return this.$form.find("[data-prop]").filter(function () {
                var owner = $(this).parent().closest("form")[0];
                return !owner || owner === form || !$.contains(form, owner);
            });
        },

        // The form's data with the values of its fields.
        serialize: function () {
            var data = $.extend(true, {}, this.$form.dataSource());
            this.fields().each(function () { data[$(this).attr("data-prop")] = $(this).elementValue(); });
            return data;
        },

        fill: function (data) {
            data = data || {};
            this.$form.dataSource(data);
            this.fields().each(function () {
                var value = data[$(this).attr("data-prop")];
                $(this).setElementValue(value === undefined ? null : value);
            });
            this.showErrors(null);
            this.snapshot = JSON.stringify(this.serialize());
            return this;
        },

        isChanged: function () {
            if (this.options.onCheckChanged) return !!this.options.onCheckChanged();
            return this.snapshot !== undefined && this.snapshot !== JSON.stringify(this.serialize());
        },

        // Checks required fields and the model's rules (required, length, range, e-mail).
        validate: function () {
            var rules = this.options.rules || {}, errors = {};
            this.fields().each(function () {
                var $e = $(this), prop = $e.attr("data-prop"), rule = $.extend({}, rules[prop]);
                var value = $e.elementValue(), text = value == null ? "" : String(value), message = null;
                if ($e.prop("required")) rule.required = true;
                if (rule.required && (text === "" || Array.isArray(value) && !value.length)) message = "This field is required";
                else if (text !== "" && !Array.isArray(value)) {
                    if (rule.maxlength && text.length > rule.maxlength) message = "At most " + rule.maxlength + " characters";
                    else if (rule.minlength && text.length < rule.minlength) message = "At least " + rule.minlength + " characters";
                    else if (rule.email && !/^[^@\s]+@[^@\s]+\.[^@\s]+$/.test(text)) message = "Not a valid e-mail address";
                    else if (rule.min != null && +text < +rule.min || rule.max != null && +text > +rule.max) message = "From " + rule.min + " to " + rule.max;
                }
                if (message) errors[prop] = [message];
            });
            this.showErrors(errors);
            return $.isEmptyObject(errors);
        },

        // Shows field errors ({ field: [messages] }) next to their fields; true when one was shown.
        showErrors: function (errors) {
            var $form = this.$form, shown = false;
            $form.find("span.field-error").remove();
            $form.find(".error").removeClass("error");
            $.each(errors || {}, function (field, messages) {
                var $e = $form.getElement(field.replace(/^(\$\.|model\.)/i, ""));
                if (!$e.length) return;
                shown = true;
                $e.addClass("error").closest("li").addClass("error");
                $("<span class='field-error'/>").text([].concat(messages).join(" ")).insertAfter($e);
            });
            return shown;
        },

        handleErrorResponse: function ($form, response) {
            if (this.showErrors(response.Errors)) return;
            var message = response.Error || app.messages.UnknownError, $msg = ($form || this.$form).find(".errorMsg");
            if ($msg.length) $msg.text(message);
            else app.alertBox("Oops", message, "error");
        },

        // app.ajax with the serialized form as data (unless o.data is given) and the errors shown in the form.
        ajax: function (o) {
            var self = this, $source = $(o.source || []);
            if (o.data === undefined) o.data = this.serialize();
            $source.addClass("loading");
            if (o.loadIndicator !== false) this.$form.addClass("loading");
            this.showErrors(null);
            return app.ajax(o, function (r) { self.handleErrorResponse(self.$form, r); }).then(function (request) {
                $source.removeClass("loading");
                self.$form.removeClass("loading");
                if (request.response.Succes) self.snapshot = JSON.stringify(self.serialize());
                return request;
            });
        }
    };

    $.fn.formHandler = function () {
        var handler = this.data("formHandler");
        if (!handler) {
            handler = new FormHandler(this.first());
            this.first().data("formHandler", handler);
        }
        return handler;
    };

    $.fn.formData = function () {
        return this.formHandler().options.formData;
    };

    $.fn.getElement = function (name) {
        return this.find("[data-prop='" + name + "']").add(this.find("[id='" + name + "']")).first();
    };

    // The value of a field: checkbox as bool, numbers as numbers, "" as null; custom fields answer "serialize".
    $.fn.elementValue = function () {
        var $e = this.first(), el = $e[0];
        if (!el) return null;
        if ($e.hasEvent("serialize")) {
            var custom = $e.triggerHandler("serialize");
            return custom === undefined ? null : custom;
        }
        if (el.type === "checkbox") return el.checked;
        if (!/^(INPUT|SELECT|TEXTAREA)$/.test(el.tagName)) return $e.dataSource() === undefined ? null : $e.dataSource();
        var number = el.tagName === "SELECT" || $e.attr("data-type") === "number";
        var convert = function (v) {
            if (v === "" || v == null) return null;
            return number && /^-?\d+(\.\d+)?$/.test(v) ? Number(v) : v;
        };
        var value = $e.val();
        return Array.isArray(value) ? value.map(convert).filter(function (v) { return v != null; }) : convert(value);
    };

    $.fn.setElementValue = function (value) {
        return this.each(function () {
            var $e = $(this), el = this;
            if ($e.hasEvent("set-value")) $e.triggerHandler("set-value", [value]);
            else if (el.type === "checkbox") el.checked = value === true || value === "true";
            else if (el.tagName === "SELECT") {
                $e.val(Array.isArray(value) ? value.map(String) : value == null ? "" : String(value));
                // An enum value sent by name selects the option of that name.
                if (value != null && !Array.isArray(value) && $e.val() !== String(value)) {
                    $e.find("option").filter(function () { return $(this).text() === String(value); }).prop("selected", true);
                }
            }
            else if (el.type === "date") $e.val(value ? String(value).substr(0, 10) : "");
            else if (/^(INPUT|TEXTAREA)$/.test(el.tagName)) $e.val(value == null ? "" : String(value));
            else {
                $e.dataSource(value);
                if (el.tagName === "IMG") $e.attr("src", typeof value === "string" ? value : value && value.Thumbnail || "");
                else if (value == null || typeof value !== "object") $e.text(value == null ? "" : value);
            }
        });
    };

    // Lets elements marked "dispose" stop their work, then removes the content.
    app.dispose = function ($content) {
        $content.find(".dispose").each(function () { $(this).triggerHandler("dispose"); });
        $content.remove();
    };

    // Loads the form markup (and the scripts and styles it asks for that the page lacks).
    function load(url) {
        return fetch(url, { headers: { "X-Requested-With": "XMLHttpRequest" }, credentials: "same-origin" })
            .then(function (r) {
                if (!r.ok) throw new Error(r.status + " " + r.statusText);
                return r.text();
            })
            .then(function (html) {
                var $nodes = $($.parseHTML(html, document, true));
                var $assets = $nodes.filter("script[src], link[rel=stylesheet]");
                var chain = Promise.resolve();
                $assets.each(function () {
                    var el = this;
                    if (el.tagName === "LINK") {
                        if (!$("link[rel=stylesheet]").filter(function () { return this.href === el.href; }).length) $(document.head).append(el);
                    } else {
                        chain = chain.then(function () { return app.loadScript(el.src); });
                    }
                });
                return chain.then(function () { return $nodes.not($assets); });
            });
    }

    // A form of the server (Html.DynamicForm writes app.dynamicForm({ viewPathId, url, rules })).
    function DynamicForm(model) {
        $.extend(this, model);
    }

    // Returns a holder element at once; the form loads into it, gets options, data and events, is
    // filled and then receives "load". The holder's data "formReady" is a promise of the form.
    DynamicForm.prototype.create = function (options) {
        var df = this, o = $.extend({ rules: df.rules, validation: df.validation }, options);
        var $holder = $("<div class='dynamicForm loading'/>");
        var ready = load(df.url).then(function ($nodes) {
            var $form = $nodes.filter("form").add($nodes.find("form")).first();
            if (!$form.length) $form = $nodes.filter("*").first();
            // The browser does not let a nested form's submit event reach the document.
            $form.on("submit", function (event) { event.preventDefault(); });
            $.extend($form.formHandler().options, o);
            $form.dataSource(o.data || {});
            [df.events, o.events].forEach(function (events) {
                $.each(events || {}, function (name, handler) { $form.on(name, handler); });
            });
            $holder.removeClass("loading").append($nodes);
            // The form's own ready handlers run first (jQuery runs them asynchronously).
            return new Promise(function (resolve) {
                setTimeout(function () {
                    if (o.formData) $form.triggerHandler("setFormData", [o.formData]);
                    var handler = $form.formHandler();
                    if ($.isEmptyObject(o.data)) handler.snapshot = JSON.stringify(handler.serialize());
                    else handler.fill(o.data);
                    $form.triggerHandler("load");
                    resolve($form);
                }, 0);
            });
        }, function (e) {
            $holder.removeClass("loading").addClass("error").text(e.message);
            return $();
        });
        return $holder.data("formReady", ready);
    };

    app.dynamicForm = function (model) {
        return model instanceof DynamicForm ? model : new DynamicForm(model);
    };

    // A tab's or list's form: a DynamicForm, its model, or a function returning one.
    app.toForm = function (form) {
        if (typeof form === "function") form = form();
        return form && !(form instanceof DynamicForm) && form.url ? app.dynamicForm(form) : form;
    };

    $.fn.registerForm = function (name, form) {
        var forms = this.data("forms") || {};
        forms[name] = registry[name] = app.toForm(form);
        return this.data("forms", forms);
    };

    // The form registered under name here or on an ancestor, else anywhere; else name is a view path id.
    $.fn.resolveForm = function (name) {
        for (var $e = this.first(); $e.length; $e = $e.parent()) {
            var forms = $e.data("forms");
            if (forms && forms[name]) return forms[name];
        }
        return registry[name] || app.dynamicForm({ viewPathId: name, url: app.base + "DynamicForm/Form/" + name });
    };

    app.overlay = function (content, options) {
        options = options || {};
        var $overlay = $("<div class='overlay'><div class='overlay-box'></div></div>").addClass(options.additionClasses || "");
        var overlay = {
            element: $overlay,
            close: function () {
                app.dispose($overlay);
                if (options.onClose) options.onClose();
            }
        };
        $overlay.data("overlay", overlay).children().append(content);
        $overlay.appendTo(document.body);
        return overlay;
    };

    $.fn.overlay = function () {
        return this.closest("div.overlay").data("overlay") || { close: $.noop };
    };

    // Opens a form in an overlay; "close" (event, data, deleted) closes it and calls o.onClose(data, deleted).
    app.openForm = function (form, o) {
        var $holder = app.toForm(form).create(o), overlay = app.overlay($holder, o.overlay);
        $holder.on("close", function (event, data, deleted) {
            event.stopPropagation();
            overlay.close();
            if (o.onClose) o.onClose(data, deleted, event);
        });
        return overlay;
    };
})(jQuery);
