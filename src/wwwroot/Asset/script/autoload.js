/* Lists loaded page by page (the script AutoLoadMoreForm(...).Render() writes) and their filter forms. */
(function ($) {
    "use strict";

    var app = window.app;

    function format(value, type) {
        if (value == null || value === "") return null;
        if (type === "datetime" || type === "date") {
            var date = new Date(value);
            if (!isNaN(date)) return type === "date" ? date.toLocaleDateString() : date.toLocaleString();
        }
        return typeof value === "object" ? JSON.stringify(value) : value;
    }

    // The filter form of a list: its data goes with each request as Filter; search reloads the list.
    $.fn.autoLoadMoreFilter = function (o) {
        var $filter = this.first(), $list = $(o.element);
        $list.data("autoloadFilter", $filter);
        $(o.searchButton || []).setClick(function () { $list.trigger("reload"); });
        $(o.newButton || []).setClick(function () { $list.trigger("new"); });
        $filter.on("search submit", function (event) {
            event.preventDefault();
            event.stopPropagation();
            $list.trigger("reload");
        });
        return this;
    };

    // s: { url, layout "list"|"table", uniqueField, allowNew, form, templates: [{ data | control, title,
    // width, widthType, minWidth, format, cssClass, headerCssClass, align, emptyText, hidden }] }
    $.fn.autoLoadMore = function (s) {
        var $list = this.first(), page = 0, more = true, busy = false, sequence = 0, pageSize = s.pageSize || 20;
        var templates = s.templates || [];

        function cell(t, item, header) {
            var $cell = $("<span/>").addClass(header ? t.headerCssClass : t.cssClass).toggleClass("hide", !!t.hidden).css({
                width: t.width != null ? t.width + (t.widthType || "%") : "",
                minWidth: t.minWidth || "",
                textAlign: t.align || ""
            });
            if (header) return $cell.text(t.title || "");
            var value = t.control ? t.control.call($list, item) : format(item[t.data], t.format);
            if (value instanceof $ || value instanceof Node) return $cell.append(value);
            return $cell.text(value == null || value === "" ? t.emptyText || "" : value);
        }

        function row(item) {
            var $li = $("<li class='item'/>").dataSource(item);
            templates.forEach(function (t) { $li.append(cell(t, item)); });
            return $li;
        }

        function open(item, isNew) {
            if (!s.form) return;
            app.openForm(s.form, {
                data: $.extend(true, {}, item),
                isNew: isNew,
                onClose: function (data, deleted) { if (data || deleted) load(true); }
            });
        }

        function load(reset) {
            if (reset) {
                page = 0;
                more = true;
                busy = false;
                sequence++;
                $list.children("li.item, li.more, li.empty").remove();
            }
            if (busy || !more) return;
            busy = true;
            var mine = sequence, $filter = $list.data("autoloadFilter");
            var data = { Page: page, PageSize: pageSize };
            if ($filter) data.Filter = $filter.formHandler().serialize();
            $list.addClass("loading");
            app.ajax({ url: s.url, data: data }).then(function (request) {
                if (mine !== sequence) return;
                busy = false;
                $list.removeClass("loading").children("li.more").remove();
                var r = request.response, items = r.Succes && Array.isArray(r.Data) ? r.Data : [];
                items.forEach(function (item) { $list.append(row(item)); });
                page++;
                more = r.Succes && items.length === pageSize; // an action that does not page answers all rows at once
                if (!$list.children("li.item").length) $list.append("<li class='empty'>Nothing found</li>");
                if (more) {
                    var $more = $("<li class='more'><a href='#' class='button'>Load more</a></li>").appendTo($list);
                    $more.on("click", function (event) { event.preventDefault(); load(); });
                    if (window.IntersectionObserver) {
                        new IntersectionObserver(function (entries, observer) {
                            if (entries[0].isIntersecting) { observer.disconnect(); load(); }
                        }).observe($more[0]);
                    }
                }
            });
        }

        $list.addClass("autoload " + (s.layout || "list")).empty();
        if (templates.some(function (t) { return t.title; })) {
            var $header = $("<li class='header'/>").appendTo($list);
            templates.forEach(function (t) { $header.append(cell(t, null, true)); });
        }
        $list.on("click", "> li.item", function () { open($(this).dataSource(), false); })
            .on("new", function () { if (s.allowNew) open({}, true); })
            .on("reload", function () { load(true); });
        load(true);
        return this;
    };
})(jQuery);
