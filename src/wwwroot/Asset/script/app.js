/* The portal's client core: app.fetch/ajax, toast, alertBox, messages, templates, session tokens,
   data helpers, and loading of the other portal scripts on first use. */
(function ($) {
    "use strict";

    var app = window.app = window.app || {};
    var script = document.currentScript && document.currentScript.src || location.href;
    // The application root (absolute, ending in "/"), taken from this script's own address.
    var base = app.base = script.replace(/Asset\/script\/app\.js.*$/, "");
    var loaded = {};
    var icons = { info: "info", information: "info", error: "error", success: "success", warning: "warning", question: "question" };

    app.debug = app.debug || false;
    app.messages = $.extend({ UnknownError: "Something went wrong. Please try again." }, app.messages);

    // No form in the portal is posted by the browser.
    $(document).on("submit", "form", function (event) { event.preventDefault(); });

    app.isLoaded = function (src) {
        src = new URL(src, location.href).href;
        return !!loaded[src] || $("script[src]").filter(function () { return this.src === src; }).length > 0;
    };

    // Adds a script element and resolves once it ran (at once when the page has it already).
    app.loadScript = function (src) {
        src = new URL(src, location.href).href;
        if (app.isLoaded(src)) return Promise.resolve();
        loaded[src] = true;
        return new Promise(function (resolve) {
            var el = document.createElement("script");
            el.src = src;
            el.onload = el.onerror = function () { resolve(); };
            document.head.appendChild(el);
        });
    };

    // Loads a portal script (Asset/script/<name>.js) now, for a page that uses it without asking for it.
    app.requireScript = function (name) {
        var src = base + "Asset/script/" + name + ".js";
        if (app.isLoaded(src)) return;
        loaded[src] = true;
        $.ajax({ url: src, dataType: "script", async: false, cache: true });
    };

    $.each({
        forms: "formHandler formData getElement elementValue setElementValue registerForm resolveForm overlay",
        autoload: "autoLoadMore autoLoadMoreFilter",
        formtabs: "formtabs",
        itemlist: "itemList singleItemList",
        widgets: "checkboxDropDownList buttonToggles popper placeHolderAutoComplete uploadElement",
        portal: "scrollHandles"
    }, function (file, names) {
        names.split(" ").forEach(function (name) {
            if ($.fn[name]) return;
            var stub = $.fn[name] = function () {
                app.requireScript(file);
                return $.fn[name] === stub ? this : $.fn[name].apply(this, arguments);
            };
        });
    });
    ["dynamicForm", "toForm", "overlay", "openForm", "dispose"].forEach(function (name) {
        if (app[name]) return;
        var stub = app[name] = function () {
            app.requireScript("forms");
            return app[name] === stub ? null : app[name].apply(app, arguments);
        };
    });

    // Session tokens: rv goes with every call, rt renews rv.
    $.fn.requestTokenUpdate = function (rv) {
        if (rv) localStorage.setItem("rv", rv);
        return this;
    };

    $.fn.refreshTokenUpdate = function (rt) {
        if (rt) localStorage.setItem("rt", rt);
        return this;
    };

    function headers(stream) {
        var h = {
            "Content-Type": "application/json",
            "Accept": "application/json" + (stream ? ", text/event-stream" : ""),
            "X-Requested-With": "XMLHttpRequest"
        };
        var rv = localStorage.getItem("rv");
        if (rv) h["X-Request-Validator"] = rv;
        return h;
    }

    function refreshTokens() {
        var rt = localStorage.getItem("rt");
        if (!rt) return Promise.resolve(false);
        return fetch(base + "Login/LoginRefresh", { method: "POST", headers: headers(), body: JSON.stringify({ rt: rt }), credentials: "same-origin" })
            .then(function (r) { return r.json(); })
            .then(function (r) {
                if (r.Succes && r.Data) $(document.body).requestTokenUpdate(r.Data.rv).refreshTokenUpdate(r.Data.rt);
                return !!r.Succes;
            }, function () { return false; });
    }

    // An expired session's answer holds the restore form (ExpireHtml): shown in an overlay, it resolves
    // true once the user signed in again there. Calls that expire meanwhile wait for the same form.
    var restoring = null;
    function restoreSession(response) {
        if (!response.ExpireHtml || !response.RestoreUrl) return Promise.resolve(false);
        return restoring = restoring || new Promise(function (resolve) {
            var $content = $($.parseHTML(response.ExpireHtml, document, true));
            var overlay = app.overlay($content);
            $content.filter("form").add($content.find("form")).on("close", function (event, r) {
                restoring = null;
                overlay.close();
                resolve(!!(r && r.Succes));
            });
        });
    }

    // Reads an event stream: every "data:" message goes to onStreamMessage, the last one is the answer.
    function readStream(r, o) {
        var reader = r.body.getReader(), decoder = new TextDecoder(), buffer = "", last = null;
        function pump() {
            return reader.read().then(function (chunk) {
                if (chunk.done) return last || { Succes: false, Error: app.messages.UnknownError, incomplete: true };
                buffer += decoder.decode(chunk.value, { stream: true });
                var parts = buffer.split("\n\n");
                buffer = parts.pop();
                parts.forEach(function (part) {
                    var data = part.split("\n").filter(function (l) { return l.indexOf("data:") === 0; })
                        .map(function (l) { return l.slice(5); }).join("\n");
                    if (!data) return;
                    try { last = JSON.parse(data); } catch (e) { return; }
                    if (o.onStreamMessage) o.onStreamMessage.call(o.source, last);
                });
                if (last && (last.State === "Done" || last.State === "Error")) {
                    reader.cancel();
                    return last;
                }
                return pump();
            });
        }
        return pump();
    }

    // POSTs o.data as JSON to o.url; resolves (never rejects) with { options, response }, response being
    // the server's VerboseResponseResult. o.abort() cancels; a successful answer's Redirect is followed.
    app.fetch = function (o) {
        var controller = new AbortController();
        o.abort = function () { o.aborted = true; controller.abort(); };
        if (o.onStart) o.onStart.call(o.source, o);

        return fetch(o.url, {
            method: o.method || "POST",
            headers: headers(!!o.onStreamMessage),
            body: JSON.stringify(o.data === undefined ? {} : o.data),
            credentials: "same-origin",
            signal: controller.signal
        }).then(function (r) {
            if ((r.headers.get("Content-Type") || "").indexOf("text/event-stream") >= 0) return readStream(r, o);
            return r.text().then(function (text) {
                var response;
                try { response = JSON.parse(text); } catch (e) { response = null; }
                // An error page (an action that answers a view) gives its message.
                var page = !r.ok && /^\s*</.test(text) && new DOMParser().parseFromString(text, "text/html").querySelector(".errorPage .message");
                if (!response || typeof response !== "object") response = { Succes: false, Error: r.ok ? app.messages.UnknownError : (page && page.textContent.trim()) || r.status + " " + r.statusText };
                response.status = r.status;
                return response;
            });
        }).catch(function (e) {
            return { Succes: false, aborted: !!o.aborted, incomplete: true, Error: o.aborted ? "Aborted" : app.messages.XMLHttpRequestError || e.message };
        }).then(function (response) {
            if (response.status === 401 && !o.retried && String(o.url).indexOf("LoginRefresh") < 0) {
                return refreshTokens().then(function (ok) {
                    if (ok) return app.fetch($.extend(o, { retried: true }));
                    return restoreSession(response).then(function (restored) {
                        return restored ? app.fetch(o) : { options: o, response: response };
                    });
                });
            }
            if (response.incomplete && o.allowRetry && !o.aborted) {
                return new Promise(function (resolve) { setTimeout(resolve, 2000); }).then(function () { return app.fetch(o); });
            }
            if (response.Succes && response.Redirect) location.href = response.Redirect;
            return { options: o, response: response };
        });
    };

    // app.fetch with onSucces/onError; onError left out shows the error (onDefaultError, else an alert),
    // onError: null shows nothing.
    app.ajax = function (o, onDefaultError) {
        return app.fetch(o).then(function (request) {
            var r = request.response;
            if (r.Succes) {
                if (o.onSucces) o.onSucces.call(o.source, r, request);
            } else if (typeof o.onError === "function") {
                o.onError.call(o.source, r, request);
            } else if (o.onError !== null && !r.aborted) {
                (onDefaultError || function (r) { app.alertBox("Oops", r.Error || app.messages.UnknownError, "error"); })(r);
            }
            return request;
        });
    };

    // alertBox(title, text, icon) or alertBox(sweetAlertOptions, onConfirm); the icon may be an enum name.
    app.alertBox = function (title, text, icon) {
        var options = $.isPlainObject(title) ? $.extend({}, title) : { title: title, text: text, icon: icon };
        var onConfirm = $.isPlainObject(title) ? text : null;
        options.icon = icons[String(options.icon || options.type || "").toLowerCase()];
        delete options.type;
        var ready = window.Swal ? Promise.resolve() : app.loadScript(base + "lib/sweetalert2/dist/sweetalert2.all.min.js");
        return ready.then(function () {
            if (!window.Swal) return window.alert([options.title, options.text].join("\n"));
            return window.Swal.fire(options).then(function (result) {
                if (result.isConfirmed && typeof onConfirm === "function") onConfirm();
                return result;
            });
        });
    };

    // toast("text") or toast({ id, text, buttons: [{ text, onClick }] }); onClick's this has remove(callback).
    app.toast = function (t) {
        if (typeof t !== "object") t = { text: t };
        var $box = $("body > div.toasts");
        if (!$box.length) $box = $("<div class='toasts'/>").appendTo(document.body);
        if (t.id) $box.children().filter(function () { return $(this).data("id") === t.id; }).remove();
        var $toast = $("<div class='toast'/>").data("id", t.id).append($("<span/>").text(t.text)).appendTo($box);
        var toast = {
            element: $toast,
            remove: function (callback) {
                $toast.fadeOut(200, function () { $toast.remove(); if (typeof callback === "function") callback(); });
            }
        };
        (t.buttons || []).forEach(function (b) {
            $("<a href='#' class='button'/>").text(b.text).appendTo($toast).on("click", function (event) {
                event.preventDefault();
                b.onClick.call(toast, event);
            });
        });
        if (!t.buttons) setTimeout(toast.remove, t.timeout || 4000);
        return toast;
    };

    // <%this.Name%> and <% if (...) { %> ... <% } %> templates, evaluated with data as this.
    app.templateEngine = function (html, data) {
        var re = /<%(.+?)%>/g, keyword = /(^( )?(if|for|else|switch|case|break|{|}))(.*)?/g;
        var code = "var r=[];\n", cursor = 0, match;
        var add = function (line, js) {
            if (js) code += line.match(keyword) ? line + "\n" : "r.push(" + line + ");\n";
            else if (line !== "") code += "r.push(\"" + line.replace(/\\/g, "\\\\").replace(/"/g, "\\\"") + "\");\n";
        };
        while ((match = re.exec(html))) {
            add(html.slice(cursor, match.index));
            add(match[1], true);
            cursor = match.index + match[0].length;
        }
        add(html.substr(cursor));
        return new Function((code + "return r.join(\"\");").replace(/[\r\t\n]/g, " ")).apply(data);
    };

    // Registers the service worker at url; a new worker waiting raises sw-controller-waiting on the body.
    app.serviceWorker = function (url) {
        if (!("serviceWorker" in navigator)) return;
        navigator.serviceWorker.register(url).then(function (registration) {
            var waiting = function () {
                if (registration.waiting && navigator.serviceWorker.controller) {
                    document.body.dispatchEvent(new CustomEvent("sw-controller-waiting", { cancelable: true, detail: registration }));
                }
            };
            waiting();
            registration.addEventListener("updatefound", function () {
                registration.installing && registration.installing.addEventListener("statechange", waiting);
            });
        });
    };

    // Click handler that skips disabled elements; { slim } trims the form's text, { validateForm } validates it.
    $.fn.setClick = function (options, handler) {
        if (typeof options === "function") handler = options;
        if (!$.isPlainObject(options)) options = {};
        return this.on("click", function (event) {
            event.preventDefault();
            var $me = $(this), $form = $me.closest("form");
            if ($me.isDisabled()) return false;
            if (options.slim) $form.find("input[type=text], textarea").each(function () { this.value = this.value.slim(); });
            if (options.validateForm && $form.length && !$form.formHandler().validate()) return false;
            return handler.call(this, event);
        });
    };

    $.fn.dataSource = function (value) {
        if (arguments.length) return this.data("dataSource", value);
        return this.data("dataSource");
    };

    // Disabled itself, or inside an element in a busy state (disabled-save, disabled-load ...).
    $.fn.isDisabled = function () {
        return this.is(".disabled, [disabled]") || this.closest("[class^='disabled-'], [class*=' disabled-']").length > 0;
    };

    // :data(name) matches elements with that data (data-name attributes included).
    $.expr.pseudos.data = $.expr.createPseudo(function (name) {
        return function (el) { return $(el).data(name) !== undefined; };
    });

    $.fn.hasEvent = function (name) {
        var events = this[0] && $._data(this[0], "events");
        return !!(events && events[name]);
    };

    String.prototype.slim = function () {
        return this.trim();
    };

    // [{Id, Label}].asOptions({ value: "Id", text: "Label" }) gives <option> elements.
    Object.defineProperty(Array.prototype, "asOptions", {
        configurable: true,
        writable: true,
        value: function (map) {
            map = map || {};
            return this.map(function (item) {
                var isObject = item !== null && typeof item === "object";
                var value = isObject ? item[map.value || ("Id" in item ? "Id" : "Value")] : item;
                var text = isObject ? item[map.text || ("Label" in item ? "Label" : "Text")] : item;
                return $("<option/>").val(value == null ? "" : value).text(text == null ? "" : text)[0];
            });
        }
    });
})(jQuery);
