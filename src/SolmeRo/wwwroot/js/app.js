// Downloads a report that the data service sent as base64 text.
function saveAsFile(fileName, data) {
    const link = document.createElement('a');
    link.download = fileName;
    link.href = 'data:application/octet-stream;base64,' + data;
    document.body.appendChild(link);
    link.click();
    document.body.removeChild(link);
}
