// Goods.gspx: the grid's rows come through the page pager's calls to the page's controller
// (GetPagerData, GetPagerSummary); a column head sorts by that column, the kind box queries
// again, and the export posts the columns to Galbenia's Excel export, which takes the rows from
// the pager's data source in the session.
var goodsPage = { first: 0, size: 3, count: 0, order: null };

function goodsPagerId() {
    return document.querySelector('div.Pager').id;
}

function goodsCell(v) {
    return '<td>' + (v === null ? '' : String(v).replace(/&/g, '&amp;').replace(/</g, '&lt;')) + '</td>';
}

function showGoods(data) {
    var html = '<table border="1"><tr>';
    data.itemList.fields.forEach(function (f) {
        html += '<th><a href="javascript:sortGoods(\'' + f + '\')">' + f + '</a></th>';
    });
    data.itemList.rows.forEach(function (row) {
        html += '</tr><tr>' + row.map(goodsCell).join('');
    });
    goodsPage.count = data.itemCount;
    document.getElementById('goodsTable').innerHTML = html + '</tr></table>'
        + '<a id="prev" href="javascript:pageGoods(-1)">上一页</a> <a id="next" href="javascript:pageGoods(1)">下一页</a>';
    GalbeniaWebSite.Goods.GetPagerSummary(goodsPagerId(), function (sum) {
        document.getElementById('goodsInfo').textContent = '共 ' + sum.id + ' 行，金额合计 ' + sum.price + '，平均数量 ' + sum.qty;
    }, goodsError);
}

function goodsError(error) {
    document.getElementById('goodsInfo').textContent = 'error: ' + error;
}

function goodsCall(queryParams) {
    GalbeniaWebSite.Goods.GetPagerData(goodsPagerId(), queryParams, goodsPage.order ? [goodsPage.order] : null, null,
        goodsPage.first, goodsPage.size, showGoods, goodsError);
}

function loadGoods() {
    goodsCall(null);
}

function queryGoods() {
    goodsPage.first = 0;
    goodsCall({ Kind: document.querySelector('input[type=text]').value });
}

function sortGoods(field) {
    var old = goodsPage.order;
    goodsPage.order = { DataField: field, Desc: !!old && old.DataField == field && !old.Desc };
    goodsCall(null);
}

function pageGoods(step) {
    var first = goodsPage.first + step * goodsPage.size;
    if (first >= 0 && first < goodsPage.count) {
        goodsPage.first = first;
        goodsCall(null);
    }
}

function exportGoods() {
    var data = {
        reportName: '商品', detailPagerId: goodsPagerId(), detailFields: [
            { name: '名称', dataField: 'name' }, { name: '类别', dataField: 'kind' },
            { name: '单价', dataField: 'price', columnType: 'Number', decimalDigits: 2 }, { name: '数量', dataField: 'qty' }]
    };
    var form = document.createElement('form');
    form.method = 'post';
    form.action = '_Sys/UI/Report/Export.gspx';
    var input = document.createElement('input');
    input.type = 'hidden';
    input.name = 'data';
    input.value = escape(JSON.stringify(data));
    form.appendChild(input);
    document.body.appendChild(form);
    form.submit();
}
