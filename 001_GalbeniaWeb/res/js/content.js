// Content tags on the client: a command link (<a command="...">, LinkCommand) runs the page
// action's method of that name, with the link and its grid row.
(function () {
    document.addEventListener('click', function (e) {
        var link = e.target.closest ? e.target.closest('a[command]') : null;
        if (!link) return;
        var command = link.getAttribute('command'), forms = Sys.Application.get_forms();
        for (var id in forms) {
            var action = window['$' + id + '$__action'];
            if (action && typeof action[command] === 'function') {
                e.preventDefault();
                action[command](link, { row: link.closest('tr'), form: forms[id] });
                return;
            }
        }
    });
})();
