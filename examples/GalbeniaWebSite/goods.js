// Goods.gspx: the grid's rows come through the page pager's calls to the page's controller
// (GetPagerData, GetPagerSummary); the pager pages the grid (its pageIndexChanged draws the page),
// a column head sorts by that column, the kind box queries again from the first page, and the
// export posts the columns to Galbenia's Excel export, which takes the rows from the pager's data
// source in the session.
var goodsPage = { order: null };

function goodsPagerId() {
    return document.querySelector('div.Pager').id;
}

function goodsPager() {
    return $find(goodsPagerId());
}

function goodsCell(v) {
    return '<td>' + (v === null ? '' : String(v).replace(/&/g, '&amp;').replace(/</g, '&lt;')) + '</td>';
}

function showGoods(itemList) {
    var html = '<table border="1"><tr>';
    itemList.fields.forEach(function (f) {
        html += '<th><a href="javascript:sortGoods(\'' + f + '\')">' + f + '</a></th>';
    });
    itemList.rows.forEach(function (row) {
        html += '</tr><tr>' + row.map(goodsCell).join('');
    });
    document.getElementById('goodsTable').innerHTML = html + '</tr></table>';
    GalbeniaWebSite.Goods.GetPagerSummary(goodsPagerId(), function (sum) {
        document.getElementById('goodsInfo').textContent = '共 ' + sum.id + ' 行，金额合计 ' + sum.price + '，平均数量 ' + sum.qty;
    }, goodsError);
}

function goodsError(error) {
    document.getElementById('goodsInfo').textContent = 'error: ' + error;
}

function goodsPageChanged(pager, args) {
    showGoods(args.itemList);
}

// The pager's page again (its first after a query), and its count, which a query changes.
function goodsCall(queryParams) {
    var pager = goodsPager(), size = pager.get_pageSize(), index = queryParams ? 0 : pager.get_pageIndex();
    GalbeniaWebSite.Goods.GetPagerData(goodsPagerId(), queryParams, goodsPage.order ? [goodsPage.order] : null, null,
        index * size, size, function (data) {
            pager.set_itemCount(data.itemCount);
            if (pager.get_pageIndex() != index) return pager.set_pageIndex(index);
            pager.render();
            showGoods(data.itemList);
        }, goodsError);
}

function loadGoods() {
    goodsCall(null);
}

function queryGoods() {
    goodsCall({ Kind: document.querySelector('input[type=text]').value });
}

function sortGoods(field) {
    var old = goodsPage.order;
    goodsPage.order = { DataField: field, Desc: !!old && old.DataField == field && !old.Desc };
    goodsCall(null);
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
