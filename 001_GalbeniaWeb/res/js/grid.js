// The server-rendered grids (GridView): a row clicked becomes the grid's current row
// (class "GridViewCurrent"); a command link in a cell or header runs through content.js.
(function () {
    function init() {
        Array.prototype.forEach.call(document.querySelectorAll('table.GridView'), function (table) {
            if (table.__grid) return;
            table.__grid = true;
            table.addEventListener('click', function (e) {
                var row = e.target.closest ? e.target.closest('tr') : null;
                if (!row || row.parentNode.firstElementChild === row) return;
                Array.prototype.forEach.call(table.querySelectorAll('tr.GridViewCurrent'), function (r) { r.classList.remove('GridViewCurrent'); });
                row.classList.add('GridViewCurrent');
            });
        });
    }
    Sys.UI.GridView = { init: init };
    Sys.Application.add_init(init);
})();
