// Greeting.gspx: once the page is loaded, calls the controller's web method Greet with the
// text box's value and shows the answer.
function greet() {
    var name = document.querySelector('input[type=text]').value;
    GalbeniaWebSite.Greeting.Greet(name, function (answer) {
        document.getElementById('answer').textContent = answer;
    }, function (error) {
        document.getElementById('answer').textContent = 'error: ' + error;
    });
}
