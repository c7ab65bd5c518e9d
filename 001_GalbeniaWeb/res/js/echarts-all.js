// The charts the ECharts tag draws, in their plainest form: echarts.init(element) gives a chart
// whose setOption({series: [...]}) draws each series (type "bar" (default), "line" or "pie";
// data as numbers or {name, value}) on a canvas.
(function () {
    var colors = ['#c23531', '#2f4554', '#61a0a8', '#d48265', '#91c7ae', '#749f83', '#ca8622'];
    function value(d) { return typeof d === 'object' && d ? Number(d.value) || 0 : Number(d) || 0; }
    function Chart(element) {
        this._element = element;
        this._canvas = document.createElement('canvas');
        this._canvas.width = element.clientWidth || 400;
        this._canvas.height = element.clientHeight || 300;
        element.appendChild(this._canvas);
    }
    Chart.prototype.getOption = function () { return this._option; };
    Chart.prototype.setOption = function (option) {
        this._option = option;
        var ctx = this._canvas.getContext('2d'), w = this._canvas.width, h = this._canvas.height;
        var series = option.series || [];
        ctx.clearRect(0, 0, w, h);
        var max = 0, count = 0;
        series.forEach(function (s) { (s.data || []).forEach(function (d) { max = Math.max(max, value(d)); }); count = Math.max(count, (s.data || []).length); });
        series.forEach(function (s, si) {
            var data = s.data || [], color = colors[si % colors.length];
            if (s.type === 'pie') {
                var total = data.reduce(function (t, d) { return t + value(d); }, 0) || 1, angle = -Math.PI / 2;
                data.forEach(function (d, i) {
                    var a = value(d) / total * 2 * Math.PI;
                    ctx.fillStyle = colors[i % colors.length];
                    ctx.beginPath(); ctx.moveTo(w / 2, h / 2); ctx.arc(w / 2, h / 2, Math.min(w, h) / 2 - 10, angle, angle + a); ctx.fill();
                    angle += a;
                });
                return;
            }
            var step = w / Math.max(1, count), bar = step / (series.length + 1);
            ctx.fillStyle = ctx.strokeStyle = color;
            ctx.beginPath();
            data.forEach(function (d, i) {
                var y = h - 20 - (max ? value(d) / max * (h - 40) : 0);
                if (s.type === 'line') { if (i) ctx.lineTo(i * step + step / 2, y); else ctx.moveTo(step / 2, y); }
                else ctx.fillRect(i * step + bar * (si + 0.5), y, bar, h - 20 - y);
            });
            if (s.type === 'line') ctx.stroke();
        });
    };
    Chart.prototype.resize = function () {
        this._canvas.width = this._element.clientWidth || this._canvas.width;
        this._canvas.height = this._element.clientHeight || this._canvas.height;
        if (this._option) this.setOption(this._option);
    };
    window.echarts = { init: function (element) { return new Chart(element); } };

    // The ECharts control: its dataSource is the option's series; beforeDataBind may change the option.
    Sys.UI.define('ECharts', Sys.UI.Control, {
        initialize: function () {
            Sys.UI.Control.prototype.initialize.call(this);
            if (!this._element) return;
            this._chart = echarts.init(this._element);
            this.set_dataSource(this._properties.dataSource || []);
        },
        get_chart: function () { return this._chart; },
        set_dataSource: function (series) {
            var option = { series: series };
            this._properties.dataSource = series;
            this.raise('beforeDataBind', option);
            this._chart.setOption(option);
        }
    });
})();
