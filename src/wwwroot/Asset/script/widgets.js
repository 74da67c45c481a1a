/* Small widgets: drop-down list, button toggles, popup menu, placeholder field and file upload. */
(function ($) {
    "use strict";

    var app = window.app;

    // The native select (single or multiple) stays, styled as a drop-down.
    $.fn.checkboxDropDownList = function () {
        return this.addClass("checkboxDropDownList");
    };

    // Buttons with data-toggle inside a container: a click toggles "selected". The value is the toggled
    // state for one button, else the list of selected data-toggle values.
    $.fn.buttonToggles = function () {
        return this.each(function () {
            var $box = $(this).addClass("formHandlerSerializable"), $buttons = $box.find("[data-toggle]");
            $buttons.on("click", function (event) {
                event.preventDefault();
                if ($(this).isDisabled()) return;
                $(this).toggleClass("selected");
                $box.trigger("change");
            });
            $box.on("serialize", function () {
                var selected = $buttons.filter(".selected").map(function () { return $(this).data("toggle"); }).get();
                return $buttons.length === 1 ? selected.length > 0 : selected;
            }).on("set-value", function (event, value) {
                $buttons.each(function () {
                    var on = Array.isArray(value) ? value.indexOf($(this).data("toggle")) >= 0 : value === true || value == $(this).data("toggle");
                    $(this).toggleClass("selected", on);
                });
            });
        });
    };

    // Shows $menu under the element on click; a click elsewhere hides it.
    $.fn.popper = function ($menu) {
        $menu = $($menu).addClass("popper hide");
        $(document).on("click", function (event) {
            if (!$(event.target).closest($menu).length) $menu.addClass("hide");
        });
        return this.on("click", function (event) {
            event.preventDefault();
            event.stopPropagation();
            var offset = $(this).offset(), parent = $menu.offsetParent().offset() || { top: 0, left: 0 };
            $(".popper").not($menu).addClass("hide");
            $menu.toggleClass("hide").css({ top: offset.top - parent.top + $(this).outerHeight(), left: offset.left - parent.left });
        });
    };

    // No list of placeholders is known, so the field stays a text field.
    $.fn.placeHolderAutoComplete = function () {
        return this.addClass("placeHolderAutoComplete");
    };

    // Uploads files chosen by a click on the element or dropped on o.dropZone to o.url (field FileUpload),
    // with onStart, onProgress(percent), onDone(response), onFinish.
    $.fn.uploadElement = function (o) {
        return this.each(function () {
            var $input = $("<input type='file' class='hide'/>").attr("accept", o.accept || null).prop("multiple", !o.singleFileUploads);
            $input.insertAfter(this).on("change", function () { send(this.files); this.value = ""; });
            $(this).on("click", function (event) { event.preventDefault(); $input.trigger("click"); });
            $(o.dropZone || []).on("dragover", function (event) { event.preventDefault(); })
                .on("drop", function (event) {
                    event.preventDefault();
                    send(event.originalEvent.dataTransfer.files);
                });

            function send(files) {
                files = Array.prototype.slice.call(files || []);
                if (o.singleFileUploads) files = files.slice(0, 1);
                if (!files.length) return;
                if (o.maxFileSize && files.some(function (f) { return f.size > o.maxFileSize; })) {
                    app.alertBox("Oops", "The file is too large.", "error");
                    return;
                }
                var data = new FormData(), xhr = new XMLHttpRequest();
                files.forEach(function (f) { data.append("FileUpload", f); });
                xhr.open("POST", o.url);
                xhr.setRequestHeader("X-Requested-With", "XMLHttpRequest");
                if (localStorage.getItem("rv")) xhr.setRequestHeader("X-Request-Validator", localStorage.getItem("rv"));
                xhr.upload.onprogress = function (e) { if (e.lengthComputable && o.onProgress) o.onProgress(Math.round(100 * e.loaded / e.total)); };
                xhr.onloadend = function () {
                    var response;
                    try { response = JSON.parse(xhr.responseText); } catch (e) { response = { Succes: false, Error: xhr.status + " " + xhr.statusText }; }
                    if (response.Succes) { if (o.onDone) o.onDone(response); }
                    else app.alertBox("Oops", response.Error || app.messages.UnknownError, "error");
                    if (o.onFinish) o.onFinish(response);
                };
                if (o.onStart) o.onStart(files);
                xhr.send(data);
            }
        });
    };
})(jQuery);
