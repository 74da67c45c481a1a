/* The service worker of a domain. The ServiceWorker/Sw.js view writes, before this file's text,
   self.swSettings = { cacheName, allowCache, pathsToCache }. */
"use strict";
var settings = self.swSettings || {};

self.addEventListener("install", function (event) {
    if (settings.allowCache && settings.pathsToCache && settings.pathsToCache.length) {
        event.waitUntil(caches.open(settings.cacheName).then(function (cache) { return cache.addAll(settings.pathsToCache); }));
    }
});

// A new version drops the caches of the old one.
self.addEventListener("activate", function (event) {
    event.waitUntil(caches.keys().then(function (keys) {
        return Promise.all(keys.filter(function (key) { return key !== settings.cacheName; }).map(function (key) { return caches.delete(key); }));
    }).then(function () { return self.clients.claim(); }));
});

self.addEventListener("message", function (event) {
    if (event.data === "skipWaiting") self.skipWaiting();
});

// Cached paths come from the cache, everything else from the network.
self.addEventListener("fetch", function (event) {
    if (!settings.allowCache || event.request.method !== "GET") return;
    event.respondWith(caches.match(event.request).then(function (hit) { return hit || fetch(event.request); }));
});
