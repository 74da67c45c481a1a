/* The portal layout's script: scroll handles for the tab bar. PortalView's own script toggles the
   navigation (body.toggle-navigation); portal.css shows or hides it. */
(function ($) {
    "use strict";

    // Arrows at both ends of a scrolling container, shown while it can scroll that way.
    // o: { scrollContainer: function () { return this.$container.find(...); }, direction: "horizontal" | "vertical" }
    $.fn.scrollHandles = function (o) {
        return this.each(function () {
            var $container = $(this).addClass("scrollHandles");
            var $scroll = o && o.scrollContainer ? $(o.scrollContainer.call({ $container: $container })) : $container;
            var horizontal = !o || o.direction !== "vertical", el = $scroll[0];
            if (!el) return;
            var $back = $("<a href='#' class='scroll-handle back'></a>").text(horizontal ? "\u2039" : "\u02c4");
            var $next = $("<a href='#' class='scroll-handle next'></a>").text(horizontal ? "\u203a" : "\u02c5");
            var update = function () {
                var position = horizontal ? el.scrollLeft : el.scrollTop;
                var end = horizontal ? el.scrollWidth - el.clientWidth : el.scrollHeight - el.clientHeight;
                $back.toggleClass("hide", position <= 0);
                $next.toggleClass("hide", position >= end - 1);
            };
            var move = function (sign) {
                return function (event) {
                    event.preventDefault();
                    var step = sign * (horizontal ? el.clientWidth : el.clientHeight) * 0.8;
                    el.scrollBy(horizontal ? { left: step, behavior: "smooth" } : { top: step, behavior: "smooth" });
                };
            };
            $container.prepend($back.on("click", move(-1))).append($next.on("click", move(1)));
            $scroll.on("scroll", update);
            $(window).on("resize", update);
            update();
        });
    };
})(jQuery);
