/* Editable lists bound to a field: itemList({ template, newButtonElement, distinct, onBeforeForm, overlay,
   form, renderViewDone }) and singleItemList({ template, addForm, editForm, overlay }). The list serializes
   its items without those marked "deleted"; a click or the new button opens the form in an overlay. */
(function ($) {
    "use strict";

    var app = window.app;

    $.fn.itemList = function (o) {
        return this.each(function () {
            var $ul = $(this).addClass("formHandlerSerializable itemList").toggleClass("single", !!o.single);

            function render(item) {
                var $li = $("<li/>").dataSource(item);
                (o.template || []).forEach(function (t) {
                    if (typeof t === "function") return $li.append(t.call($li, item));
                    var value = item !== null && typeof item === "object" ? item[t.data] : item;
                    $li.append($("<span/>").css("width", t.width || "").text(value == null ? "" : value));
                });
                // A plain value that no template shows (only buttons) still shows its text.
                if (typeof item !== "object" && !$li.text().trim()) $li.append($("<span/>").text(item));
                if (o.renderViewDone) o.renderViewDone($li);
                return $li;
            }

            function items() {
                return $ul.children("li").not(".deleted, .add").map(function () { return [$(this).dataSource()]; }).get();
            }

            function updateAddItem() {
                $ul.children("li.add").remove();
                if (o.single && !$ul.children("li").length) $ul.append("<li class='add'><i class='icon-plus'></i></li>");
            }

            function add(item, first) {
                if (o.single) $ul.empty();
                if (o.distinct && items().some(function (i) { return JSON.stringify(i) === JSON.stringify(item); })) return null;
                var $li = render(item)[first ? "prependTo" : "appendTo"]($ul);
                updateAddItem();
                $ul.trigger("change");
                return $li;
            }

            var list = {
                element: $ul,
                prependListItem: function (item) { return add(item, true); },
                appendListItem: function (item) { return add(item, false); },
                updateListItem: function ($li, item) {
                    var $new = render(item);
                    $li.replaceWith($new);
                    $ul.trigger("change");
                    return $new;
                }
            };

            function open($li) {
                var item = $li ? $li.dataSource() : null;
                var data = o.onBeforeForm ? o.onBeforeForm($li, item) : item !== null && typeof item === "object" ? $.extend(true, {}, item) : item;
                var form = app.toForm(o.form);
                if (!form) return;
                var $holder = form.create({ data: data, isNew: !$li, validation: form.validation });
                var overlay = app.overlay($holder, o.overlay);
                $holder.data("formReady").then(function ($form) { $form.data({ itemList: list, itemListItem: $li || null }); });
                // The form closes with its new value, with true (take the form's data) or with nothing.
                $holder.on("close", function (event, value) {
                    event.stopPropagation();
                    if (value === true) value = $(event.target).formHandler().serialize();
                    if (value) $li ? list.updateListItem($li, value) : list.prependListItem(value);
                    overlay.close();
                });
            }

            $ul.data("itemList", list)
                .on("serialize", function () { var all = items(); return o.single ? (all[0] || null) : all; })
                .on("set-value", function (event, value) {
                    $ul.empty();
                    [].concat(value == null ? [] : value).forEach(function (item) { $ul.append(render(item)); });
                    updateAddItem();
                })
                .on("append", function (event, value) { list.appendListItem(value); })
                .on("click", "> li", function (event) {
                    // Buttons inside an item do their own work.
                    if ($(event.target).closest("a, button, input", this).length || $(this).isDisabled()) return;
                    open($(this).is(".add") ? null : $(this));
                });
            $(o.newButtonElement || []).setClick(function () { open(null); });
            updateAddItem();
        });
    };

    $.fn.singleItemList = function (o) {
        return this.itemList($.extend({ single: true, form: function () { return o.editForm || o.addForm; } }, o));
    };
})(jQuery);
