/* Tabs that each load a form: formtabs({ tabContainer, formContainer, tabs, selected, validateNavigation,
   usePopStateNavigator }); tab: { label, form, urlDetails, onPrepareData, onBeforeCreate, trackChanges,
   formOptions }. "change-tab" (event, label, force, data) switches; data("formtabs").current.currentForm. */
(function ($) {
    "use strict";

    var app = window.app;

    $.fn.formtabs = function (o) {
        var $form = this.first(), tabs = o.tabs || [], state = { current: { currentForm: $() } };
        $form.data("formtabs", state);

        var $items = tabs.map(function (tab, index) {
            return $("<li/>").append($("<a href='#'/>").text(tab.label)).appendTo(o.tabContainer)
                .on("click", function (event) { event.preventDefault(); show(index); });
        });

        function find(id) {
            if (typeof id === "number") return id;
            id = String(id == null ? "" : id).toLowerCase();
            for (var i = 0; i < tabs.length; i++) {
                if (String(tabs[i].label).toLowerCase() === id) return i;
            }
            return -1;
        }

        function show(index, force, data) {
            var tab = tabs[index], current = state.current;
            if (!tab) return;
            if (!force && o.validateNavigation !== false && current.tab && current.tab.trackChanges && current.currentForm.formHandler().isChanged()) {
                app.alertBox({ title: "Unsaved changes", text: "Leave this tab without saving?", icon: "warning", showCancelButton: true },
                    function () { show(index, true, data); });
                return;
            }
            $items.forEach(function ($li, i) { $li.toggleClass("selected", i === index); });
            app.dispose($(o.formContainer).children());
            state.current = { tab: tab, index: index, currentForm: $() };
            if (o.usePopStateNavigator) history.replaceState(null, "", o.usePopStateNavigator.replace("{0}", encodeURIComponent(tab.label)));

            var form = app.toForm(tab.form);
            if (!form) return;
            var parent = $form.dataSource() || {};
            if (data === undefined) data = tab.onPrepareData ? tab.onPrepareData(parent) : $.extend(true, {}, parent);

            var create = function (response) {
                if (state.current.tab !== tab) return;
                if (tab.onBeforeCreate) tab.onBeforeCreate(response);
                var $holder = form.create($.extend({}, tab.formOptions, { data: response.Data, formData: response.FormData }));
                $(o.formContainer).append($holder);
                $holder.data("formReady").then(function ($child) {
                    if (state.current.tab === tab) state.current.currentForm = $child;
                });
            };
            if (tab.urlDetails) {
                app.ajax({ url: tab.urlDetails, data: data }).then(function (request) {
                    if (request.response.Succes) create(request.response);
                });
            } else {
                create({ Data: data });
            }
        }

        $form.on("change-tab", function (event, id, force, data) {
            event.stopPropagation();
            show(find(id), force, data);
        });
        show(Math.max(0, find(o.selected)), true);
        return this;
    };
})(jQuery);
